/*
 * While the left button is held, LineDrawer appends one point per frame at the mouse's world
 * position. On release it optionally simplifies the line and disables itself.
 */
using UnityEngine;

public class LineDrawer : MonoBehaviour
{
    LineRenderer line;
    Vector2 mousePosition;

    [SerializeField]
    bool simplifyLine;

    [SerializeField]
    float simplifyTolerance = 0.02f;

    void Start()
    {
        line = GetComponent<LineRenderer>();
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The count grows first, so the new last index, count minus one, receives the point.
            line.positionCount++;
            line.SetPosition(line.positionCount - 1, mousePosition);
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (simplifyLine)
            {
                line.Simplify(simplifyTolerance);
            }

            // Disabling stops Update, so later clicks no longer extend this line.
            enabled = false;
        }
    }
}
