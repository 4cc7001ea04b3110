// Stand-in for Box2D (Box2D.Collision.Shapes: circle, convex polygon up to any vertex count; Box2D.Collision: overlap tests).
using System;
using System.Collections.Generic;
using Box2D.Common;
using Box2D.Dynamics;
using static Box2D.Common.b2Math;

namespace Box2D.Collision.Shapes
{
    public abstract class b2Shape
    {
        public float Radius { get; set; }

        internal abstract b2Shape Clone();
        internal abstract float Area { get; }
        internal abstract b2Vec2 Centroid { get; }
    }

    public class b2CircleShape : b2Shape
    {
        internal override b2Shape Clone() => new b2CircleShape { Radius = Radius };
        internal override float Area => (float)Math.PI * Radius * Radius;
        /// <summary>
        /// A circle here has no offset from its body and always centres on the body origin, unlike
        /// Box2D's circle, whose position can be set.
        /// </summary>
        internal override b2Vec2 Centroid => new b2Vec2(0, 0);
    }

    public class b2PolygonShape : b2Shape
    {
        internal b2Vec2[] Vertices = new b2Vec2[0];
        internal b2Vec2[] Normals = new b2Vec2[0];

        // Any number of points; they are reduced to their convex hull, counter-clockwise.
        public void Set(b2Vec2[] vertices, int count)
        {
            var pts = new List<b2Vec2>();
            for (int i = 0; i < count; i++)
            {
                pts.Add(vertices[i]);
            }
            pts.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
            var hull = new List<b2Vec2>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (var p in pts)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 1e-9f)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
                pts.Reverse();
            }
            if (hull.Count < 3)
            {
                throw new ArgumentException("b2PolygonShape.Set: the points span no area");
            }
            SetHull(hull.ToArray());
        }

        public void SetAsBox(float halfWidth, float halfHeight)
        {
            SetHull(new[] { new b2Vec2(-halfWidth, -halfHeight), new b2Vec2(halfWidth, -halfHeight),
                new b2Vec2(halfWidth, halfHeight), new b2Vec2(-halfWidth, halfHeight) });
        }

        private static float Cross(b2Vec2 o, b2Vec2 a, b2Vec2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

        private void SetHull(b2Vec2[] v)
        {
            Vertices = v;
            Normals = new b2Vec2[v.Length];
            for (int i = 0; i < v.Length; i++)
            {
                var e = Sub(v[(i + 1) % v.Length], v[i]);
                Normals[i] = new b2Vec2(e.y, -e.x) * (1 / Len(e));
            }
        }

        internal override b2Shape Clone() => new b2PolygonShape { Radius = Radius, Vertices = Vertices, Normals = Normals };

        internal override float Area
        {
            get
            {
                float a = 0;
                for (int i = 0; i < Vertices.Length; i++)
                {
                    a += Cross(new b2Vec2(0, 0), Vertices[i], Vertices[(i + 1) % Vertices.Length]) / 2;
                }
                return a;
            }
        }

        internal override b2Vec2 Centroid
        {
            get
            {
                float a = 0, x = 0, y = 0;
                for (int i = 0; i < Vertices.Length; i++)
                {
                    b2Vec2 p = Vertices[i], q = Vertices[(i + 1) % Vertices.Length];
                    float c = p.x * q.y - q.x * p.y;
                    a += c;
                    x += (p.x + q.x) * c;
                    y += (p.y + q.y) * c;
                }
                return new b2Vec2(x / (3 * a), y / (3 * a));
            }
        }
    }
}

namespace Box2D.Collision
{
    // Narrow phase on the fixtures' world geometry. The normal points from A to B; depth > 0 means overlap.
    // Shapes count as touching while they are less than Slop apart.
    internal static class b2Collide
    {
        internal const float Slop = 0.01f;

        /// <summary>
        /// Gives one normal and a depth, with no contact points, where Box2D's collision builds a
        /// manifold of up to two points.
        /// </summary>
        internal static bool Test(b2Fixture fa, b2Fixture fb, out b2Vec2 n, out float depth)
        {
            bool ca = fa.V == null, cb = fb.V == null;
            if (ca && cb)
            {
                var d = Sub(fb.C, fa.C);
                float len = Len(d);
                n = len > 1e-6f ? d * (1 / len) : new b2Vec2(0, 1);
                depth = fa.R + fb.R - len;
                return depth > -Slop;
            }
            if (ca)
            {
                bool hit = PolyCircle(fb.V, fb.N, fa.C, fa.R, out n, out depth);
                n = n * -1;
                return hit;
            }
            if (cb)
            {
                return PolyCircle(fa.V, fa.N, fb.C, fb.R, out n, out depth);
            }
            float sa = MaxSeparation(fa.V, fa.N, fb.V, out int ia);
            float sb = MaxSeparation(fb.V, fb.N, fa.V, out int ib);
            bool useA = sa >= sb - 0.001f;
            n = useA ? fa.N[ia] : fb.N[ib] * -1;
            depth = -(useA ? sa : sb);
            return depth > -Slop;
        }

        private static bool PolyCircle(b2Vec2[] v, b2Vec2[] normals, b2Vec2 c, float r, out b2Vec2 n, out float depth)
        {
            int best = 0;
            float sep = float.MinValue;
            for (int i = 0; i < v.Length; i++)
            {
                float s = Dot(normals[i], Sub(c, v[i]));
                if (s > sep)
                {
                    sep = s;
                    best = i;
                }
            }
            n = normals[best];
            depth = r - sep;
            if (sep > r + Slop || sep <= 0)
            {
                return sep <= 0;
            }
            b2Vec2 a = v[best], e = Sub(v[(best + 1) % v.Length], a);
            float t = Math.Clamp(Dot(Sub(c, a), e) / Dot(e, e), 0, 1);
            var d = Sub(c, Add(a, e * t));
            float dist = Len(d);
            if (dist > 1e-6f)
            {
                n = d * (1 / dist);
            }
            depth = r - dist;
            return depth > -Slop;
        }

        private static float MaxSeparation(b2Vec2[] v1, b2Vec2[] n1, b2Vec2[] v2, out int index)
        {
            index = 0;
            float best = float.MinValue;
            for (int i = 0; i < v1.Length; i++)
            {
                float s = float.MaxValue;
                foreach (var p in v2)
                {
                    s = Math.Min(s, Dot(n1[i], Sub(p, v1[i])));
                }
                if (s > best)
                {
                    best = s;
                    index = i;
                }
            }
            return best;
        }
    }
}
