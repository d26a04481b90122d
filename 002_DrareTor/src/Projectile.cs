using System;
using UnityEngine;

public class Projectile : DrareTor.AttackCollider {
  [Header("Projectile")]
  public float speed;
  public GameObject explosionPrefab;

  public ParticleSystem particles;
  [HideInInspector] public Rigidbody2D rb;

  public bool Transpass;
  private bool collided;

  [ReadOnlyInPlayMode]
  public float Direction = 1;

  /// <summary>
  /// 512 is the bitmask 1 &lt;&lt; 9, a single layer.
  /// </summary>
  public LayerMask collisionLayer = 512;

  public float DistanceFromCameraToDistroy = 30f;
  public override void Start() {
    base.Start();
    rb = GetComponent<Rigidbody2D>();
    // No gravity, so shots fly level.
    rb.gravityScale = 0;
  }

  private void FixedUpdate() {
    if (!collided) {
      // Direction comes from the sign of localScale.x; a negative scale fires left.
      rb.velocity = new Vector2(Mathf.Sign(transform.localScale.x) * speed, 0);

    }
  }

  private void Update() {
    // Vector2 drops z, so only the x/y distance to the camera counts.
    if ((Vector2.Distance(transform.position, Camera.main.transform.position) > DistanceFromCameraToDistroy)) {
      Destroy(gameObject);
    }
  }

  public override void OnTriggerEnter2D(Collider2D col) {
    base.OnTriggerEnter2D(col);

    if (!collided && collisionLayer.Contains(col.gameObject.layer)) {
      collided = true;
      rb.velocity = Vector2.zero;
      if (explosionPrefab != null) Instantiate(explosionPrefab, transform.position, transform.rotation);

      if (particles == null) {
        Destroy(gameObject);
      }
      else {
        // when particles exist, we want to set the emission rate to 0 and destroy the gameobject after a little while(particles duration) to make sure all particles are gone before destroying the projectile
        var emission = particles.emission;
        emission.rateOverTime = 0;

        // Disabling the collider stops further hits while the particles fade out.
        GetComponent<Collider2D>().enabled = false;
        Destroy(gameObject, particles.main.duration);
      }
    }
  }
}
