/*
 * Item is a pickup that can be collected once per activation. OnEnable starts a grace period and
 * clears the flag, so a pooled object works again each time it is reused. When the grace time has
 * passed, the first trigger or collision contact with something on playerLayer plays the sound and
 * spawns the pooled effect. It then runs the OnCollect hook for subclasses and deactivates the
 * object. If Registrar is not empty, it also queues a PlayerPrefs write for when the level is
 * completed.
 */
using DrareTor;
using UnityEngine;

public class Item : Valuable
{
    public AudioClip Sfx;
    public GameObject CollectionEffect;
    [ReadOnlyInPlayMode]
    float startTime;

    /// <summary>
    /// The default mask holds only layer 8.
    /// </summary>
    public LayerMask playerLayer = 1 << 8;

    public float timeToBecomeCollectible = 0.5f;

    bool Collected = false;

    [GetComponentHere(true, true)]
    public Collider2D _collider;

    [Range(0,1)]
    public float SfxVolume = 1;
    public string Registrar;//caso seja diferente de vazio, então ele registra o valor de Registrar=1 quando o estágio for completado.

    private void OnEnable()
    {
        startTime = Time.time;
        Collected = false;
    }

    void Collect(Collider2D collision)
    {
        AudioSingleton.instance.PlaySFX(Sfx, transform.position, SfxVolume);
        if (CollectionEffect != null)
        {
            UniversalObjectPooling.PooledInstantiate(CollectionEffect, transform.position, Quaternion.identity);
        }
        
        OnCollect(collision);
        
        // Deactivation comes after OnCollect, so the subclass hook still runs on an active object.
        gameObject.SetActive(false);
        if (Registrar != string.Empty)
        {
            // The handler captures Registrar and stores 1 under that key only when ScorePanel
            // raises OnLevelCompleted.
            ScorePanel.instance.OnLevelCompleted += delegate { PlayerPrefs.SetInt(Registrar, 1); };//pega essa informação e registra quando o estágio for completado...
        }

    }

    public virtual void OnCollect(Collider2D collision) { }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // Example: enabled at t=10 with 0.5 s grace, a contact at 10.4 is ignored and one at 10.6
        // collects.
        if(Time.time > startTime + timeToBecomeCollectible && !Collected)
        {
            if (playerLayer.Contains(collision.gameObject.layer))
            {
                // The flag is set before Collect, so a second contact in the same frame, by
                // trigger or by collision, cannot collect the item twice.
                Collected = true;
                Collect(collision);
            }
        }
    }
    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (Time.time > startTime + timeToBecomeCollectible && !Collected)
        {
            if (playerLayer.Contains(collision.gameObject.layer))
            {
                Collected = true;
                Collect(collision.collider);
            }
        }
    }
}
