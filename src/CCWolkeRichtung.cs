/*
 * Two values: Rechts is 0 and Links is 1.
 */
using Microsoft.Xna.Framework.Graphics;
using CocosSharp;


namespace FireFire
{
    public enum CCWolkeRichtung
    {
        Rechts,
        Links,
    }
}
