/*
 * The values are explicit: Random is 0, and Green, Red, Blue, Violet and Yellow are 1 to 5.
 */
using System;
using Box2D.Dynamics;
using Box2D.Common;
using Box2D.Collision.Shapes;
using Box2D.Collision;
using CocosSharp;
using Microsoft.Xna.Framework.Graphics;

namespace FireFire
{
    public enum EdelsteinTyp
    { 
        Random = 0,

        Green = 1,
        Red = 2,
        Blue = 3,
        Violet = 4,
        Yellow = 5,
    }
}
