/*
 * Drives a 2D platformer character: Update turns keyboard and TouchController input into jump
 * flags, ticks both attack cooldowns and fires attacks, while FixedUpdate applies run speed,
 * facing and the requested jump. Touch flags are read and cleared here, and landing refills
 * extraJumps to 2.
 */
using UnityEngine;

public class Player : MonoBehaviour {
  [Header("TouchVariables")]
  public TouchController touch;

  [Header("Movement Variables")]
  public float speed = 8f;
  public float jumpForce = 10f;
  public float radius = 0.2f;
  public float timeNextAttack = 0.2f;

  public Transform groundCheck;
  public LayerMask whatIsGround;

  [Header("Attack Variables")]
  public Transform attackCheck;
  public float attackRadius;
  public LayerMask layerEnemy;

  private Rigidbody2D body;
  private SpriteRenderer sprite;
  private Animator anim;
  private SpawnBullet fireBall;

  /// <summary>
  /// Melee cooldown in seconds; MeleeAttack fires only at zero or below, then resets it to
  /// timeNextAttack.
  /// </summary>
  private float timeAttack;
  private int extraJumps = 2;

  private bool isJumping;
  private bool jumpReleased;
  private bool isOnFloor;
  private bool flipX;   

  private void Start() {
    body = GetComponent<Rigidbody2D>();
    sprite = GetComponent<SpriteRenderer>();
    anim = GetComponent<Animator>();
    fireBall = GetComponent<SpawnBullet>();
  }
  private void Update() {
    isOnFloor = Physics2D.OverlapCircle(groundCheck.position, radius, whatIsGround);

    if (Input.GetButtonDown("Jump") || touch.jumpPressed) {
      touch.jumpPressed = false;
      if (extraJumps > 0) {
        isJumping = true;
      }
    }

    if (Input.GetButtonUp("Jump") || touch.jumpReleased) {
      jumpReleased = true;
    }

    if (isOnFloor) {
      extraJumps = 2;
    }

    // Both cooldowns count down with time, pressed or not.
    timeAttack -= Time.deltaTime;
    fireBall.timer -= Time.deltaTime;

    if (Input.GetButtonDown("Fire1")) {
      MeleeAttack();
    }

    if (Input.GetButtonDown("Fire2")) {
      FireBall();
    }

    PlayerAnimation();
  }

  private void FixedUpdate() {
    // Keyboard axis and touch value add, so both held right give 2, which moves at 2 × 8 = 16
    // units per second with the default speed.
    float horizontal = Input.GetAxis("Horizontal") + touch.move;

    body.velocity = new Vector2(horizontal * speed, body.velocity.y);

    if ((horizontal > 0 && flipX) || (horizontal < 0 && !flipX)) {
      Flip();
    }

    PlayerJump();
  }

  /// <summary>
  /// Turns the whole transform 180 degrees about Y, so child points such as attackCheck and the
  /// bullet spawn follow the facing side.
  /// </summary>
  private void Flip() {
    if (!flipX) {
      transform.rotation = Quaternion.Euler(0, 180, 0);
    }
    else {
      transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    flipX = !flipX;
  }

  private void PlayerAnimation() {
    anim.SetBool("Run", Mathf.Abs(body.velocity.x) > 0);
    anim.SetFloat("VelY", body.velocity.y);
    anim.SetBool("IsOnFloor", isOnFloor);
  }

  private void PlayerJump() {
    Debug.Log(extraJumps);
    if (isJumping) {
      extraJumps--;
      // Zeroing vertical speed first gives a mid-air jump the same height whether the body was
      // rising or falling.
      body.velocity = new Vector2(body.velocity.x, 0.0f);
      body.AddForce(new Vector2(0f, jumpForce), ForceMode2D.Impulse);
      isJumping = false;
    }

    // An early release cuts upward speed once by 0.8, so 5 becomes 4.2; a release while falling
    // leaves the flag set until a rising frame.
    if (body.velocity.y > 0 && jumpReleased) {
      body.velocity += Vector2.up * -0.8f;
      jumpReleased = false;
      touch.jumpReleased = jumpReleased;
    }
  }

  private void MeleeAttack() {
    if (timeAttack <= 0) {
      anim.SetTrigger("Attack");

      Collider2D[] hitEnemy = Physics2D.OverlapCircleAll(attackCheck.position, attackRadius, layerEnemy);

      for (int i = 0; i < hitEnemy.Length; i++) {
        Debug.Log(hitEnemy[i].name);
        hitEnemy[i].GetComponent<EnemyBG>().TakeDamage(1);
      }

      timeAttack = timeNextAttack;
    }
  }

  private void FireBall() {
    if (fireBall.timer <= 0) {
      fireBall.Spawn();
      anim.SetTrigger("Attack");
    }


  }

  private void OnDrawGizmosSelected() {
    Gizmos.color = Color.red;
    Gizmos.DrawWireSphere(groundCheck.position, radius);
    Gizmos.color = Color.red;
    Gizmos.DrawWireSphere(attackCheck.position, attackRadius);
  }
}
