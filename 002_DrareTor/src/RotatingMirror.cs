/*
 * Rotates this object about z by RotationAngle degrees when hit, turning toward the side given by
 * agressorOnRight, and also on the p and o keys. Rotating serves as a lock so turns never overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Com energia recebida, pode rotacionar os lasers
/// </summary>
public class RotatingMirror : DamageTaker
{
    public bool Rotating;
    public float RotationAngle = 45f;
    public float RotationDuration = 5f;

    void Update()
    {
        if (Input.GetKeyDown("p"))
            StartCoroutine(RotateCo(true));
        if (Input.GetKeyDown("o"))
            StartCoroutine(RotateCo(false));
    }

    public override void TakeDamage(EnemyAIAttackCollider Agressor, bool agressorOnRight)
    {
        if (Rotating == false)
            StartCoroutine(RotateCo(agressorOnRight));
    }

    IEnumerator RotateCo(bool toRight)
    {
        // Turns requested by key during a rotation wait here and then run one at a time, since the
        // first to resume sets Rotating again.
        while (Rotating)
            yield return new WaitForFixedUpdate();
        Rotating = true;
        float t = 0;
        // Example: z at 10 turning right gives EndRotation 55, and halfway through the lerp sets z
        // to 32.5.
        float EndRotation = transform.eulerAngles.z + (toRight ? RotationAngle : -RotationAngle);
        float startRotation = transform.eulerAngles.z;
        while (t < RotationDuration)
        {
            t += Time.fixedDeltaTime;
            Vector3 euler = transform.eulerAngles;
            euler.z = Mathf.Lerp(startRotation, EndRotation, t / RotationDuration);
            transform.eulerAngles = euler;
            yield return new WaitForEndOfFrame();
        }
        Vector3 eulerF = transform.eulerAngles;
        eulerF.z = EndRotation;
        transform.eulerAngles = eulerF;
        Rotating = false;
    }
}
