// Stand-in for Unity's 2D physics queries: real geometry over the live, active colliders; no dynamics and no collision callbacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual float Reach { get { return 0; } }

        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.IsAsset; } }

        internal Vector2 Center { get { return transform.position; } }

        internal virtual bool OverlapsCircle(Vector2 point, float radius)
        {
            return Vector2.Distance(Center, point) <= radius + Reach;
        }

        internal virtual bool OverlapsBox(Vector2 point, Vector2 size)
        {
            Vector2 c = Center;
            float dx = Math.Max(Math.Abs(c.x - point.x) - size.x / 2, 0);
            float dy = Math.Max(Math.Abs(c.y - point.y) - size.y / 2, 0);
            return dx * dx + dy * dy <= Reach * Reach;
        }

        /// <summary>
        /// The contact filter is ignored and this collider counts as a circle of its Reach around
        /// its center, whereas Unity tests its real shape against the filter's layers and rules.
        /// </summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D other in Physics2D.Live())
            {
                if (other != this && count < results.Length && other.OverlapsCircle(Center, Reach))
                {
                    results[count++] = other;
                }
            }
            return count;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField]
        float circleRadius = 0.5f;

        public float radius
        {
            get { return circleRadius; }
            set { circleRadius = value; }
        }

        internal override float Reach { get { return circleRadius * Math.Abs(transform.lossyScale.x); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override float Reach { get { return Math.Min(size.x * Math.Abs(transform.lossyScale.x), size.y * Math.Abs(transform.lossyScale.y)) / 2; } }

        internal override bool OverlapsCircle(Vector2 point, float radius)
        {
            Vector2 half = new Vector2(size.x * Math.Abs(transform.lossyScale.x), size.y * Math.Abs(transform.lossyScale.y)) / 2;
            Vector2 c = Center;
            float dx = Math.Max(Math.Abs(point.x - c.x) - half.x, 0);
            float dy = Math.Max(Math.Abs(point.y - c.y) - half.y, 0);
            return dx * dx + dy * dy <= radius * radius;
        }
    }

    public struct ContactFilter2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public static class Physics2D
    {
        internal static IEnumerable<Collider2D> Live()
        {
            foreach (GameObject go in Player.LiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is Collider2D col && col.Live)
                    {
                        yield return col;
                    }
                }
            }
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Live().Where(c => c.OverlapsCircle(point, radius)).ToArray();
        }

        /// <summary>
        /// The angle is ignored, so the box stays axis-aligned, unlike Unity, which rotates it by
        /// angle degrees.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            return Live().Where(c => c.OverlapsBox(point, size)).ToArray();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            var hits = new List<RaycastHit2D>();
            float len = direction.magnitude;
            if (len == 0)
            {
                return hits.ToArray();
            }
            Vector2 d = direction / len;
            foreach (Collider2D c in Live())
            {
                Vector2 to = c.Center - origin;
                // A hit's distance is where the collider's center projects onto the ray, clamped
                // to the cast length, not where the ray first meets the collider's edge as in
                // Unity.
                float along = Mathf.Clamp(to.x * d.x + to.y * d.y, 0, distance);
                Vector2 closest = origin + d * along;
                if (c.OverlapsCircle(closest, 0))
                {
                    hits.Add(new RaycastHit2D { collider = c, distance = along });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
