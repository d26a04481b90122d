/*
 * Builds the level pieces that carry the player or react to lasers: elevators, doors and switches,
 * the score panel, mirror-layer targets and the laser prefab. Each builder makes a GameObject,
 * adds colliders and an animator with the state names the component is then told to play, and
 * returns the component for the test to drive. Layer fields get bit masks built from layer
 * indices.
 */
using DrareTor;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    public static partial class Stage
    {
        /// <summary>
        /// Layer 20 is used both to place targets, in OnMirrorLayer, and as the mask 1 &lt;&lt; 20
        /// = 1048576 that the laser prefab gets.
        /// </summary>
        public const int MirrorLayer = 20;

        // An elevator with its trigger, entry area, grab point and animation states (0.5 s each).
        public static Elevator Elevator(Elevator.elevatorType type, Vector3 position, Transform parent = null)
        {
            var go = Object("Elevator", position, parent);
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(3, 3);
            box.isTrigger = true;
            var e = go.AddComponent<Elevator>();
            e.type = type;
            e.animator = Animator(go, "GoingUp", "Waiting", "GoingDown");
            e.Iddle = "Idle";
            e.GoingUp = "GoingUp";
            e.waitingPlayer = "Waiting";
            e.GoingDown = "GoingDown";
            // One value sets both travel durations, so changing it changes both rides.
            e.GoingUpDuration = e.GoingDownDuration = 0.5f;
            // The grab point is a child of the elevator, one unit above its position.
            e.playerGrabPosition = Object("Grab", position + Vector3.up, go.transform).transform;
            // The entry area is its own 1x2 box, parented under the elevator afterwards so that it
            // moves with it.
            e.EntryCollider = Box("Entry", position, new Vector2(1, 2), 0, true);
            e.EntryCollider.transform.SetParent(go.transform);
            e.PlayerLayer = 1 << PlayerLayer;
            return e;
        }

        // A door (or a switch) with a trigger around it and "Open"/"Closed" states of 0.5 s.
        public static T Actuable<T>(Vector3 position) where T : MonoBehaviour
        {
            var go = Object(typeof(T).Name, position);
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(2, 2);
            box.isTrigger = true;
            // A switch maps on to "Open" and off to "Closed", so doors and switches share the same
            // two animator states.
            var an = Animator(go, "Open", "Closed");
            var t = go.AddComponent<T>();
            // A T other than Door or Switch still gets the trigger and the animator, but no
            // animation names.
            if (t is Door d)
            {
                d.animator = an;
                d.OpenDoorAnimation = "Open";
                d.ClosedDoorAnimation = "Closed";
            }
            else if (t is Switch s)
            {
                s.animator = an;
                s.SwitchedOnAnimation = "Open";
                s.SwitchedOffAnimation = "Closed";
            }
            return t;
        }

        // The score panel under its canvas, with its labels, stars and the record counter it updates.
        public static ScorePanel ScorePanel()
        {
            var canvas = Object("Canvas", Vector3.zero).AddComponent<Canvas>();
            var go = new GameObject("ScorePanel", typeof(RectTransform));
            go.transform.SetParent(canvas.transform);
            var sp = go.AddComponent<ScorePanel>();
            sp.rectTransform = go.GetComponent<RectTransform>();
            // Only public Text and CanvasGroup fields get children here; unlike Counter, this
            // leaves public Image fields unset.
            foreach (var f in typeof(ScorePanel).GetFields())
            {
                if (f.FieldType == typeof(Text) || f.FieldType == typeof(CanvasGroup))
                {
                    f.SetValue(sp, Object(f.Name, Vector3.zero, go.transform).AddComponent(f.FieldType));
                }
            }
            // The RecordCounter sits beside the panel under the same canvas, with its Text on the
            // same object.
            var record = Object("Record", Vector3.zero, canvas.transform);
            record.AddComponent<RecordCounter>().text = record.AddComponent<Text>();
            return sp;
        }

        // A target on the lasers' mirror layer: a rotating mirror or a laser switch.
        public static T OnMirrorLayer<T>(Vector3 position) where T : Component
        {
            // The box is 1x1 and on layer 20, the layer the laser's mirror mask selects.
            return Box(typeof(T).Name, position, Vector2.one, MirrorLayer).gameObject.AddComponent<T>();
        }

        // The laser prefab: cap, line and edge collider, flying right at 25 units a second.
        public static GameObject LaserPrefab()
        {
            // Cap, line and edge collider all go on the one prefab object, so they move together.
            return Host.Prefab("Laser", go =>
            {
                var laser = go.AddComponent<Laser>();
                laser.laserCap = go.AddComponent<SpriteRenderer>();
                laser.lineRenderer = go.AddComponent<LineRenderer>();
                laser.edgeCollider = go.AddComponent<EdgeCollider2D>();
                laser.mirrorLayer = 1 << MirrorLayer;
                laser.Speed = 25;
                laser.length = 3;
            });
        }

        public static CallFunction[] Call(Object target, string method)
        {
            // Wraps one target and method name in a one-element array, for fields that take an
            // array of calls.
            return new[] { new CallFunction { Target = target, Method = method } };
        }
    }
}
