/*
 * Breaks an object apart. Explode disables the animator, then detaches each Rigidbody2D in Shards,
 * makes it dynamic, and gives it a random velocity that lies between MinVelocity and MaxVelocity
 * on each axis. Shards is rebuilt from the child rigidbodies, minus the object's own, whenever the
 * object is selected in the editor. With explodeOnEnable set, enabling the object explodes it at
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExplodeShards : MonoBehaviour
{
    public bool explodeOnEnable;

    [DescriptionBox("Quando a função break é chamada via animator todos o childs ativam suas fisicas do rigidbody e são explodidas para direções aleatórias.", 16*4, 16)]
    public Vector2 MinVelocity, MaxVelocity;
    public List<Rigidbody2D> Shards;
    [GetComponentHere(true, true)] public Animator animator;
    private void OnEnable()
    {
        if (explodeOnEnable)
        {
            Explode(20f);
        }
    }
    void OnDrawGizmosSelected()
    {
        Shards = GetComponentsInChildren<Rigidbody2D>().ToList();
        var o = GetComponent<Rigidbody2D>();
        if(o != null && Shards.Contains(o))
        {
            // The root body is left out, so only the children are thrown.
            Shards.Remove(o);
        }
        
    }
    public void Explode(float destroyTime)
    {
        if(animator != null)
        {
            // Turned off first so the animator stops playing on the object once it breaks.
            animator.enabled = false;
        }
        for (int i = 0; i < Shards.Count; i++)
        {
            var sc = Shards[i].transform;
            // Unparenting moves each shard to the scene root, so it no longer follows the original
            // object.
            sc.SetParent(null);
            Shards[i].bodyType = RigidbodyType2D.Dynamic;
            Shards[i].velocity = new Vector2(Random.Range(MinVelocity.x, MaxVelocity.x), Random.Range(MinVelocity.y, MaxVelocity.y));
        }
    }
}
