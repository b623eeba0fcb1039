// Stand-in for the Unity engine (UnityEngine), not Unity itself: 2D boxes, line casts, trigger exits
// and the mouse messages (OnMouseDown, OnMouseOver, OnMouseUp, OnMouseExit), with only the members
// that src/ and Player/ use. Boxes are axis-aligned; rotation and scale are ignored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = Vector2.one;
        internal Vector2 Min => (Vector2)transform.position + offset - size / 2;
        internal Vector2 Max => (Vector2)transform.position + offset + size / 2;
        internal bool Contains(Vector2 p) => Min.x <= p.x && p.x <= Max.x && Min.y <= p.y && p.y <= Max.y;
        internal bool Overlaps(BoxCollider2D o) => Min.x < o.Max.x && o.Min.x < Max.x && Min.y < o.Max.y && o.Min.y < Max.y;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Transform transform => collider.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static List<BoxCollider2D> Active() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<BoxCollider2D>().ToList();

        /// <summary>
        /// The nearest active box on the mask's layers that the segment meets; distance runs from
        /// start, 0 when start lies inside.
        /// </summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            var hit = new RaycastHit2D();
            var d = end - start;
            float best = float.MaxValue;
            foreach (var box in Active().Where(b => (layerMask & 1 << b.gameObject.layer) != 0))
            {
                float enter = 0, exit = 1;
                foreach (var (s, dir, lo, hi) in new[] { (start.x, d.x, box.Min.x, box.Max.x), (start.y, d.y, box.Min.y, box.Max.y) })
                {
                    if (dir == 0)
                    {
                        if (s < lo || s > hi)
                            enter = 2;
                        continue;
                    }
                    float a = (lo - s) / dir, b = (hi - s) / dir;
                    enter = Math.Max(enter, Math.Min(a, b));
                    exit = Math.Min(exit, Math.Max(a, b));
                }
                if (enter <= exit && enter < best)
                {
                    best = enter;
                    hit.collider = box;
                }
            }
            hit.distance = hit.collider is null ? 0 : best * d.magnitude;
            return hit;
        }

        /// <summary>
        /// OnTriggerExit2D to both sides of each trigger pair that stopped overlapping while both
        /// stay active; a pair with a deactivated side is dropped silently.
        /// </summary>
        internal static void Step()
        {
            var boxes = Active();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            foreach (var trigger in boxes.Where(b => b.isTrigger))
                foreach (var other in boxes.Where(b => b != trigger && b.Overlaps(trigger)))
                    now.Add((trigger, other));
            foreach (var (trigger, other) in touching.Where(p => !now.Contains(p)))
                if (boxes.Contains(trigger) && boxes.Contains(other))
                {
                    trigger.gameObject.Send("OnTriggerExit2D", other);
                    other.gameObject.Send("OnTriggerExit2D", trigger);
                }
            touching = now;
        }
    }

    public enum KeyCode { None, Escape }

    /// <summary>The host sets the mouse (in world units), its left button and a key for one frame.</summary>
    public static class Input
    {
        public static bool multiTouchEnabled;
        public static Vector3 mousePosition;
        public static bool mouseDown;
        public static KeyCode keyDown;
        static bool wasDown;
        static Collider2D over, pressed;

        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == keyDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;

        /// <summary>
        /// Mouse messages to the box under the mouse nearest the camera (lowest z), not a trigger,
        /// not on layer 2 "Ignore Raycast".
        /// </summary>
        internal static void Step()
        {
            var hit = Physics2D.Active().Where(b => !b.isTrigger && b.gameObject.layer != 2 && b.Contains(mousePosition))
                .OrderBy(b => b.transform.position.z).FirstOrDefault();
            if (over && over != hit)
                over.gameObject.Send("OnMouseExit");
            over = hit;
            if (mouseDown && !wasDown && hit)
                (pressed = hit).gameObject.Send("OnMouseDown");
            if (!mouseDown && wasDown && pressed)
                pressed.gameObject.Send("OnMouseUp");
            if (hit)
                hit.gameObject.Send("OnMouseOver");
            wasDown = mouseDown;
        }
    }
}
