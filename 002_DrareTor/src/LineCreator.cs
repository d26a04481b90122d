/*
 * On each left-click, LineCreator spawns a copy of the line prefab at the mouse's world point,
 * dropping z.
 */
using UnityEngine;

public class LineCreator : MonoBehaviour
{
    [SerializeField]
    GameObject line;
    Vector2 mousePosition;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Instantiate(line, mousePosition, Quaternion.Euler(0f, 0f, 0f));
        }
    }
}
