/*
 * Three values: Dunkel 0, Hell 1, MittelDunkel 2.
 */
using Microsoft.Xna.Framework.Graphics;
using CocosSharp;


namespace FireFire
{
    public enum CCWolkeTyp
    {
        Dunkel,
        Hell,
        MittelDunkel,
    }
}
