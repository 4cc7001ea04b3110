/*
 * Extension methods that convert Box2D vectors and colors to CocosSharp and XNA types. ToCCColor4B
 * always sets alpha to 1.
 */
using Box2D.Common;
using CocosSharp;
using Microsoft.Xna.Framework;

namespace CocosSharp
{
    internal static class b2VecHelper
    {
        public static CCVector2 ToCCVector2(this b2Vec2 vec)
        {
            return new CCVector2(vec.x, vec.y);
        }

        internal static Color ToColor(this b2Color color)
        {
            return new Color(color.r, color.g, color.b);
        }

        internal static CCColor4B ToCCColor4B(this b2Color color)
        {
            return new CCColor4B(color.r, color.g, color.b, 1f);
        }
    }
}
