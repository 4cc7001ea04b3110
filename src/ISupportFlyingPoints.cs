using System.Web;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Box2D.Dynamics;
using Box2D.Common;
using Box2D.Collision.Shapes;
using Box2D.Collision;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Interface for all elements that support flying points
    /// For example a collected coin
    /// </summary>
    public interface ISupportFlyingPoints
    {
        /// <summary>
        /// The position for the flying coins.
        /// Where to start
        /// </summary>
        CCPoint PointsPosition { get; }
    }


    /// <summary>
    /// Interface für Welt Elemente, die mit der "Zeit" und dem Scrolling arbeiten
    /// A stage could be the Umwelt (city background) or the Welt.
    /// I know that the Umwelt is the "German" for environment, but this conflicts with 
    /// some kind of (not existing) world environment interface/class/namespace
    /// </summary>
    public interface IStage
    {
        /// <summary>
        /// Welt für die Physik
        /// </summary>
        b2World World { get; }

        /// <summary>
        /// Sammelplatz für alle beweglichen Dinge innerhalb der Stage
        /// </summary>
        MovablesSpriteBatch Movables { get; }

        /// <summary>
        /// Statuslayer der Seite
        /// </summary>
        GameStatusLayer StatusLayer { get; }

        /// <summary>
        /// Rückgabe der Leerabstands
        /// </summary>
        float LeerAbstand();
    }

}
