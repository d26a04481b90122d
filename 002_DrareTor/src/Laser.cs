/*
 * Moving laser beam whose head travels Speed units per second. It bends off RotatingMirror
 * colliders and stops at other mirrorLayer colliders. LaserRoutine advances the head each frame
 * and keeps the trail as a polyline trimmed to length by clampSnakeLength. The trail is copied to
 * the LineRenderer and, relative to the head, to the EdgeCollider2D. While the beam is blocked by
 * a non-mirror, it fires the first LaserSwitch it hit once and shrinks length until the beam fades
 * and is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Laser : MonoBehaviour
{
    [GetComponentHere] public SpriteRenderer laserCap;
    [GetComponentHere] public LineRenderer lineRenderer;
    [GetComponentHere] public EdgeCollider2D edgeCollider;
    public LayerMask mirrorLayer;
    public float width = .5f;
    public float Speed = 1f;
    public float length = 5f;
    public Vector2 Direction = Vector2.right;

    public IEnumerator LaserRoutine(Vector3 startPosition, Vector3 Direction, LayerMask mirrorLayer)
    {
        RaycastHit2D hit = new RaycastHit2D();
        Vector3 CurrentPosition = startPosition;


        List<Vector3> points = new List<Vector3>();

        // Seeds two points, one Direction step behind the start and the start itself, because the
        // loop always edits the last point and measures it against the one before.
        points.Add(CurrentPosition - Direction);
        points.Add(CurrentPosition);
        bool collided = false;

        while (true)
        {
            // Casts only as far as the head moves this frame, so a hit means the head would reach
            // that collider during this step.
            hit = Physics2D.Raycast(CurrentPosition, Direction, Time.deltaTime * Speed, mirrorLayer);
            RotatingMirror mirror = null;

            if (hit.collider == null)
            {
                // In free flight, the last point rides with the head. Once it is more than one
                // unit from the point before, it is fixed and a new moving point is added, so the
                // trail gains a vertex about every unit.
                if (Vector3.Distance(points[points.Count - 1], points[points.Count - 2]) > 1)
                {
                    points[points.Count - 1] = CurrentPosition;
                    points.Add(CurrentPosition);
                }


                CurrentPosition += Direction * Time.deltaTime * Speed;
            }
            else
            if (hit.collider.GetComponent<RotatingMirror>())
            {
                // Reflects about the surface normal and restarts just off the surface, so the next
                // raycast does not hit the same mirror at zero distance. The hit point stays
                // behind as a fixed corner.
                Direction = Vector2.Reflect(Direction, hit.normal);
                CurrentPosition = hit.point + hit.normal * .0001f;

                points[points.Count - 1] = CurrentPosition;
                points.Add(CurrentPosition);
            }
            else
            {
                var teste = hit.collider.GetComponent<LaserSwitch>();
                // collided lets only the first LaserSwitch hit fire, even if the beam keeps
                // hitting it or reaches another switch later.
                if (teste != null && collided == false)
                {
                    collided = true;
                    teste.call();
                }
                CurrentPosition = hit.point + hit.normal * .0001f;
                points[points.Count - 1] = CurrentPosition;
                // While the beam is blocked, the head stays put and length drops by one frame's
                // travel, so the tail keeps catching up. For example, length 5 at Speed 1 runs out
                // in about 5 seconds.
                length -= (Direction * Time.deltaTime * Speed).magnitude;
                if (length <= 0)
                {
                    // Fades the cap over 2 seconds, hides the line, destroys the object after the
                    // same 2 seconds, and ends the routine.
                    laserCap.FadeOut(2);
                    lineRenderer.enabled = false;
                    Destroy(gameObject, 2);
                    break;
                }
            }

            points[points.Count - 1] = CurrentPosition;

            points = clampSnakeLength(points, length);

            lineRenderer.positionCount = points.Count;
            transform.position = CurrentPosition;
            lineRenderer.SetPositions(points.ToArray());

            Vector2[] edgeColliderPoints = new Vector2[points.Count];
            for (int i = 0; i < edgeColliderPoints.Length; i++)
            {
                // Edge collider points are local to this object, whose position is the head, so
                // each point is offset by that position.
                edgeColliderPoints[i] = points[i] - transform.position;
            }
            edgeCollider.points = edgeColliderPoints;



            yield return new WaitForEndOfFrame();
        };
    }

    /// <summary>
    /// Walks back from the head, the last point, spending Length on each segment. The segment where
    /// it runs out is cut to end exactly at Length, and every earlier point is removed. For
    /// example, points at x=0,1,3,5,6 with Length 4: 1 and 2 are spent, leaving 1, so the point at
    /// 1 moves to 2. The next pass has 0 left and removes the point at 0, giving 2,3,5,6. The list
    /// is changed in place and returned.
    /// </summary>
    public List<Vector3> clampSnakeLength(List<Vector3> points, float Length)
    {
        float killLength = Length;

        for (int i = points.Count - 1; i > 0; i--)
        {
            if(killLength > 0)
            {
                float distance = Vector3.Distance(points[i], points[i - 1]);
                if (distance < killLength)
                {
                    killLength -= distance;
                }
                else
                {
                    points[i - 1] = points[i] + (points[i - 1] - points[i]).normalized * killLength;
                    killLength = 0;
                }
            }
            else
            {
                points.RemoveRange(0, i);
                break;
            }
        }

        return points;
    }

    void Start()
    {
        // A negative x scale mirrors the beam: the x of Direction is flipped before the routine
        // starts.
        if(transform.localScale.x < 0)
            Direction = new Vector2(-Direction.x, Direction.y);

        transform.ScaleXSign(1);
        StartCoroutine(LaserRoutine(transform.position, Direction, mirrorLayer));
    }
}
