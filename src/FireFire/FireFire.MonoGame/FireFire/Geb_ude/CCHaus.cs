using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CocosSharp;


namespace FireFire
{
    public enum HausTyp
    {
        Zufall,
        BetonStein,
        BackSteinRot,
    }
}
