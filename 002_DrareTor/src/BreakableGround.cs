/*
 * Tracks the rigidbodies touching this platform and wears down Integrity every frame for each one
 * heavier than massToBreak. Bodies are added on collision enter and removed on exit. Once
 * Integrity falls below 0.001, Break shatters the attached Explodable and, if the scene has an
 * ExplosionForce, pushes from the platform's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class BreakableGround : MonoBehaviour
{
    [ReadOnlyInPlayMode]
    public List<Rigidbody2D> ObjectsOn;
    public float currentTotalMass;
    public float massToBreak = 5f;
    public float Integrity = 100f;

    private void OnEnable()
    {
        // The list is rebuilt on each enable, so contacts from before a disable are forgotten.
        ObjectsOn = new List<Rigidbody2D>();
    }

    private void OnDrawGizmosSelected()
    {

    }
    private void Break()
    {
        GetComponent<Explodable>().explode();

        // Without an ExplosionForce in the scene, the platform still shatters but nothing is
        // pushed.
        ExplosionForce ef = FindObjectOfType<ExplosionForce>();
        if (ef != null)
        {
            ef.doExplosion(this.transform.position);
        }
        Debug.Log("Break");
    }

    private void Update()
    {
        for (int i = 0; i < ObjectsOn.Count; i++)
        {
            if (ObjectsOn[i].mass > massToBreak)
            {
                // Loss depends on weight and frame count. A body of mass 10 with massToBreak 5
                // removes 2 per frame, so from 100 the platform breaks after 50 frames.
                Integrity -= ObjectsOn[i].mass / massToBreak;
            }
        }

        if (Integrity < 0.001f)
        {
            Break();
        }

    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log("Collision on breakable platform" + collision.gameObject.name);

        // Colliders without a Rigidbody2D are not tracked and never wear the platform down.
        Rigidbody2D rb = collision.gameObject.GetComponent<Rigidbody2D>();

        if (rb != null)
        {
            ObjectsOn.Add(rb);
        }

        float totalMass = 0;
        for (int i = 0; i < ObjectsOn.Count; i++)
        {
            totalMass += ObjectsOn[i].mass;
        }

        if (totalMass > massToBreak)
        {
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        Rigidbody2D rb = collision.gameObject.GetComponent<Rigidbody2D>();

        if (rb != null)
        {
            ObjectsOn.Remove(rb);
        }
    }
}
