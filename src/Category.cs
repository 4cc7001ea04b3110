using System;
using System.Web;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Box2D.Dynamics;
using Box2D.Common;
using Box2D.Collision.Shapes;
using Box2D.Collision;

namespace FireFire
{
    /// <summary>
    /// These are used as Box2D 16-bit category and mask bits, so every value must fit in a ushort;
    /// Alles sets all 16.
    /// </summary>
    [Flags]
    public enum Category
    {
        /// <summary>
        /// nothing
        /// </summary>
        Nichts = 0,

        /// <summary>
        /// Invisible Wall
        /// </summary>
        Grenze = 0x0001,

        /// <summary>
        /// Ground/Boden
        /// </summary>
        Boden = 0x0002,
        
        /// <summary>
        /// 30, 27, 60
        /// </summary>
        Protagonist = 0x0004,

        /// <summary>
        /// 22, 21, 50, 50
        /// </summary>
        Fenster = 0x0008,

        /// <summary>
        /// Fensterscherben, 24,20
        /// </summary>
        Schrott = 0x0010,

        /// <summary>
        /// Alter Campingkocher, 24
        /// </summary>
        Rampe = 0x0020,

        /// <summary>
        /// Herunterfliegende Items
        /// </summary>
        Item = 0x0040,

        /// <summary>
        /// MiniItem shares Item's bit 0x0040, so filters cannot tell them apart.
        /// </summary>
        MiniItem = 0x0040,
        Coin = 0x0080,
        MoneyBag = 0x0100,
        MoneyBox = 0x0200,
        Flasche = 0x0400,
        Tool = 0x0800,
        Balken = 0x1000,
        TheSon = 0x2000,

        /// <summary>
        /// All
        /// </summary>
        Alles = ushort.MaxValue,
    }

}
