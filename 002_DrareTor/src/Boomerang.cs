/*
 * Flies the object in a straight horizontal line from where it spawns to a point
 * DistanceToBeTraveled away in its facing direction, paced by GoingCurve over TravelDuration. It
 * then holds there for WaitingTimeToReturn, flies back over the same duration along BackingCurve
 * and destroys itself. Start fixes both end points and launches the coroutine that runs the whole
 * flight. SetOriginReference supplies the transform it flies back to.
 */
using UnityEngine;
using DrareTor;
using System.Collections;

[RequireComponent(typeof(Rigidbody2D))]
public class Boomerang : AttackCollider, OriginReferenceInstantiator
{
    public string PlayerMoveToDisable;
    public AnimationCurve GoingCurve;
    public AnimationCurve BackingCurve;
    [ReadOnlyInPlayMode]
    public float TraveledDistance;
    [ReadOnlyInPlayMode]
    public Vector3 StartPoint, EndPoint;
    [Header("Projectile")]
    public float speed;
    public ParticleSystem particles;
    [GetComponentHere]
    public Rigidbody2D rb;
    bool collided;
    [ReadOnlyInPlayMode]
    public Transform origin;
    [Header("Boomerang")]
    public float DistanceToBeTraveled = 10;
    public float TravelDuration = 5;
    public float WaitingTimeToReturn = 2;
    public bool returnToPlayer = true;
    [ReadOnlyInPlayMode]
    public float Direction = 1;
    public LayerMask collisionLayer = 512;
    public float DistanceFromCameraToDistroy = 30;
    void Start()
    {
        rb.gravityScale = 0;
        rb = GetComponent<Rigidbody2D>();

        // The facing comes from the sign of the horizontal scale. With a scale of -1 and the
        // default distance of 10, EndPoint lies 10 units left of StartPoint.
        if (transform.localScale.x < 0)
            Direction = -1;
        else
            Direction = 1;
        StartPoint = transform.position;
        EndPoint = StartPoint + Vector3.right * DistanceToBeTraveled * Direction;

        // Each boomerang starts with an empty dictionary of colliders it is damaging, keyed by
        // their transform.
        CurrentCollidersReceivingDamage = new System.Collections.Generic.Dictionary<Transform, float>();

        StartCoroutine(TravelCoroutine());
    }
    IEnumerator TravelCoroutine()
    {
        float t = 0;
        // The extra 0.016 s lets t run past TravelDuration. The last frame therefore samples the
        // curve at or beyond its end, not just short of it.
        while (t < TravelDuration + 0.016f)
        {
            // Advances by the frame's time, since it waits per rendered frame.
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(StartPoint, EndPoint, GoingCurve.Evaluate(t / TravelDuration));
            yield return new WaitForEndOfFrame();
        }

        // The position is set directly every frame, so any leftover physics velocity is cleared
        // before the pause.
        rb.velocity = Vector2.zero;
        // MultiHit is turned on only during the pause at EndPoint and turned off before the return
        // flight.
        MultiHit = true;
        yield return new WaitForSeconds(WaitingTimeToReturn);
        MultiHit = false;

        t = 0;

        while (t < TravelDuration + 0.016f)
        {
            t += Time.deltaTime;
            // The target is read every frame, so the boomerang follows an origin that moves.
            // Without an origin, or with returnToPlayer off, it returns to StartPoint.
            transform.position = Vector3.Lerp(EndPoint, (origin != null && returnToPlayer) ? origin.position : StartPoint, BackingCurve.Evaluate(t / TravelDuration));
            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
    }
    public void OnTriggerStay2D(Collider2D col)
    {
    }
    public void SetOriginReference(Transform _origin)
    {
        origin = _origin;
    }
}
