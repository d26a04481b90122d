// Stand-in for the 2D destruction asset: Explodable breaks an object into box pieces, ExplosionForce pushes bodies away.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Explodable : MonoBehaviour
{
    public int pieces = 4;
    // The pieces made by the last explode().
    public List<GameObject> fragments = new List<GameObject>();

    // Replaces the object with a grid of falling box pieces covering its collider's bounds, then destroys it.
    public void explode()
    {
        Collider2D col = GetComponent<Collider2D>();
        Vector3 min = col != null ? col.bounds.min : transform.position - new Vector3(0.5f, 0.5f, 0);
        Vector3 max = col != null ? col.bounds.max : transform.position + new Vector3(0.5f, 0.5f, 0);
        int columns = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(pieces)));
        int rows = Math.Max(1, (int)Math.Ceiling(pieces / (float)columns));
        Vector2 size = new Vector2((max.x - min.x) / columns, (max.y - min.y) / rows);
        fragments.Clear();
        for (int i = 0; i < pieces; i++)
        {
            GameObject piece = new GameObject(name + " piece " + i);
            piece.layer = gameObject.layer;
            piece.transform.position = new Vector3(min.x + size.x * (i % columns + 0.5f), min.y + size.y * (i / columns + 0.5f), transform.position.z);
            piece.AddComponent<BoxCollider2D>().size = size;
            piece.AddComponent<Rigidbody2D>();
            fragments.Add(piece);
        }
        Destroy(gameObject);
    }
}

public class ExplosionForce : MonoBehaviour
{
    public float force = 10;
    public float radius = 5;

    // Gives each simulated body within radius an impulse away from the point, weaker with distance.
    public void doExplosion(Vector3 position)
    {
        foreach (Rigidbody2D rb in World.Live<Rigidbody2D>())
        {
            Vector2 away = new Vector2(rb.position.x - position.x, rb.position.y - position.y);
            float distance = Vector2.Distance(away, Vector2.zero);
            if (!rb.simulated || distance > radius)
            {
                continue;
            }
            Vector2 direction = distance > 0 ? away * (1 / distance) : Vector2.up;
            rb.AddForce(direction * (force * (1 - distance / radius)), ForceMode2D.Impulse);
        }
    }
}
