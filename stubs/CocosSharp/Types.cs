// Stand-in for CocosSharp (value types, enums, CCRandom, CCMacros). Host hooks: none.
using System;

namespace CocosSharp
{
    public struct CCPoint
    {
        public float X;
        public float Y;

        public CCPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static readonly CCPoint AnchorLowerLeft = new CCPoint(0, 0);
        public static readonly CCPoint AnchorLowerRight = new CCPoint(1, 0);
        public static readonly CCPoint AnchorMiddle = new CCPoint(0.5f, 0.5f);
        public static readonly CCPoint AnchorMiddleBottom = new CCPoint(0.5f, 0);
        public static readonly CCPoint AnchorMiddleLeft = new CCPoint(0, 0.5f);
        public static readonly CCPoint AnchorMiddleTop = new CCPoint(0.5f, 1);
        public static readonly CCPoint AnchorUpperLeft = new CCPoint(0, 1);
        public static readonly CCPoint AnchorUpperRight = new CCPoint(1, 1);
    }

    public struct CCSize
    {
        public float Width;
        public float Height;

        public CCSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public CCPoint Center => new CCPoint(Width / 2, Height / 2);
    }

    public struct CCRect
    {
        public CCPoint Origin;
        public CCSize Size;

        public CCRect(float x, float y, float width, float height)
        {
            Origin = new CCPoint(x, y);
            Size = new CCSize(width, height);
        }

        public CCPoint Center => new CCPoint(Origin.X + Size.Width / 2, Origin.Y + Size.Height / 2);

        public bool ContainsPoint(CCPoint point)
        {
            return point.X >= Origin.X && point.X <= Origin.X + Size.Width && point.Y >= Origin.Y && point.Y <= Origin.Y + Size.Height;
        }

        internal static CCRect FromCorners(CCPoint a, CCPoint b)
        {
            float x = Math.Min(a.X, b.X), y = Math.Min(a.Y, b.Y);
            return new CCRect(x, y, Math.Max(a.X, b.X) - x, Math.Max(a.Y, b.Y) - y);
        }
    }

    public struct CCVector2
    {
        public float X;
        public float Y;

        public CCVector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public struct CCColor3B
    {
        public byte R;
        public byte G;
        public byte B;

        public CCColor3B(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        public static readonly CCColor3B Black = new CCColor3B(0, 0, 0);
        public static readonly CCColor3B Blue = new CCColor3B(0, 0, 255);
        public static readonly CCColor3B DarkGray = new CCColor3B(169, 169, 169);
        public static readonly CCColor3B Green = new CCColor3B(0, 255, 0);
        public static readonly CCColor3B Red = new CCColor3B(255, 0, 0);
        internal static readonly CCColor3B White = new CCColor3B(255, 255, 255);
    }

    public struct CCColor4B
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public CCColor4B(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public CCColor4B(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        static byte ToByte(float v) => (byte)(Math.Clamp(v, 0f, 1f) * 255);
    }

    public struct CCColor4F
    {
        public float R;
        public float G;
        public float B;
        public float A;

        // Callers pass values on a 0-255 scale too: components are clamped to 0..1.
        public CCColor4F(float r, float g, float b, float a)
        {
            // CocosSharp keeps the components as given, without clamping.
            R = Math.Clamp(r, 0f, 1f);
            G = Math.Clamp(g, 0f, 1f);
            B = Math.Clamp(b, 0f, 1f);
            A = Math.Clamp(a, 0f, 1f);
        }
    }

    public struct CCBlendFunc
    {
        public int Source;
        public int Destination;

        CCBlendFunc(int source, int destination)
        {
            Source = source;
            Destination = destination;
        }

        // GL blend factors: ONE = 1, SRC_ALPHA = 0x0302, ONE_MINUS_SRC_ALPHA = 0x0303
        public static readonly CCBlendFunc Additive = new CCBlendFunc(0x0302, 1);
        public static readonly CCBlendFunc AlphaBlend = new CCBlendFunc(1, 0x0303);
        public static readonly CCBlendFunc NonPremultiplied = new CCBlendFunc(0x0302, 0x0303);
    }

    public enum CCTextAlignment
    {
        Left,
        Center,
        Right
    }

    public enum CCVerticalTextAlignment
    {
        Top,
        /// <summary>
        /// CocosSharp also has Bottom, which this stub lacks.
        /// </summary>
        Center
    }

    public enum CCSceneResolutionPolicy
    {
        /// <summary>
        /// CocosSharp has several more policies, such as ShowAll and FixedWidth; only FixedHeight
        /// exists here.
        /// </summary>
        FixedHeight
    }

    public static class CCRandom
    {
        static readonly Random random = new Random();

        // min included, max excluded (as System.Random); max <= min gives min.
        public static int Next(int min, int max)
        {
            lock (random)
            {
                return max <= min ? min : random.Next(min, max);
            }
        }

        // Both bounds included, in any order.
        public static int GetRandomInt(int min, int max)
        {
            int lo = Math.Min(min, max), hi = Math.Max(min, max);
            lock (random)
            {
                return (int)(lo + (long)Math.Floor(random.NextDouble() * ((long)hi - lo + 1)));
            }
        }

        // A value between the two bounds, in any order.
        public static float GetRandomFloat(float min, float max)
        {
            lock (random)
            {
                return min + (max - min) * (float)random.NextDouble();
            }
        }
    }

    public static class CCMacros
    {
        public static float CCRadiansToDegrees(float radians) => radians * 180f / MathF.PI;
    }
}
