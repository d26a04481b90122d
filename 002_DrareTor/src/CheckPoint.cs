/*
 * Slides a falling checkpoint sideways each frame toward an x where both of its edges have ground
 * below, and on its first ground contact spawns an optional effect and, after a delay, an elevator
 * at the contact point before destroying itself. The target x is recomputed every frame by probing
 * points to the right, then to the left.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
	public static Elevator LastCheckpoint;
	public GameObject Effect, Elevator;
	public Vector3 Offset;
	public float InstantiateDelay = 0.5f;
	public LayerMask GroundLayer;
	public float lerpSpeed = 60f;
	float TargetXPosition;
	bool landed;

	void Start ()
	{
		TargetXPosition = FindPosition(transform.position);
	}
	// Update is called once per frame
	void Update () {
		TargetXPosition = FindPosition(transform.position);
		transform.position = new Vector3(Mathf.Lerp(transform.position.x, TargetXPosition, lerpSpeed * Time.deltaTime), transform.position.y, transform.position.z);
	}

	public void OnCollisionEnter2D(Collision2D collision) {
		// Only the first ground contact places the elevator.
		if (GroundLayer.Contains(collision) && !landed) {
			landed = true;
			Vector3 pos = collision.contacts [0].point;
			pos.x = transform.position.x;
			if (Effect != null) {
				GameObject effect = UniversalObjectPooling.PooledInstantiate (Effect, pos + Offset, Quaternion.identity);
			}
			MonobehaviourMethods.DelayedCall (this, () => {
				UniversalObjectPooling.PooledInstantiate(Elevator, pos + Offset, Quaternion.identity);
				Destroy(gameObject);
			}, InstantiateDelay);
		}
	}

	private float FindPosition(Vector3 pos) {
		Physics2DDebug.debug = true;
		if (TestPoint(pos)) return pos.x;
		int LineCount = 10;
		// Probes offsets 0, 0.2, ... 1.8 units to the right, then 0 down to -1.8 to the left; the
		// first point with ground under both edges wins, otherwise the current x is kept.
		for (int i = 0; i < LineCount; i++) {
			float percentage = i / (float)LineCount;
			Vector3 newPos = pos + Vector3.right * 2f * percentage;
			if (TestPoint(newPos)) return newPos.x;
		}
		for (int i = 0; i > -LineCount; i--) {
			float percentage = i / (float)LineCount;
			Vector3 newPos = pos + Vector3.right * 2f * percentage;
			if (TestPoint(newPos)) return newPos.x;
		}
		Physics2DDebug.debug = false;
		return pos.x;
	}

	private bool TestPoint(Vector3 pos) {
		Debug.DrawRay (pos, Vector3.down, Color.blue, 0.2f);
		// Ground must lie within 2 units below both points 0.9 units left and right of pos.
		bool result = true; 
		if (!Physics2DDebug.Raycast (pos + Vector3.right * 0.9f, Vector3.down, 2f, GroundLayer))
			result = false;
		if (!Physics2DDebug.Raycast (pos - Vector3.right * 0.9f, Vector3.down, 2f, GroundLayer))
			result = false;
		return result;
	}
}
