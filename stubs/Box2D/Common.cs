// Stand-in for Box2D (Box2D.Common: b2Vec2, b2Color, b2Sweep), plain 2D maths written from the game's calls.
using System;

namespace Box2D.Common
{
    public struct b2Vec2
    {
        public float x;
        public float y;

        public b2Vec2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public void Set(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static b2Vec2 operator *(b2Vec2 v, float s)
        {
            return new b2Vec2(v.x * s, v.y * s);
        }
    }

    public struct b2Color
    {
        public float r;
        public float g;
        public float b;
    }

    public struct b2Sweep
    {
        public b2Vec2 c;
        public b2Vec2 c0;
    }

    internal static class b2Math
    {
        public static b2Vec2 Add(b2Vec2 a, b2Vec2 b) => new b2Vec2(a.x + b.x, a.y + b.y);
        public static b2Vec2 Sub(b2Vec2 a, b2Vec2 b) => new b2Vec2(a.x - b.x, a.y - b.y);
        public static float Dot(b2Vec2 a, b2Vec2 b) => a.x * b.x + a.y * b.y;
        public static float Len(b2Vec2 a) => (float)Math.Sqrt(a.x * a.x + a.y * a.y);
        public static b2Vec2 Perp(b2Vec2 a) => new b2Vec2(-a.y, a.x);

        public static b2Vec2 Rot(float angle, b2Vec2 v)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new b2Vec2(c * v.x - s * v.y, s * v.x + c * v.y);
        }
    }
}
