using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Eine kleine Glasscherbe auf der Rampe.
    /// </summary>
    public class CCMiniGlas : CCMiniSchrott
    {
        /// <summary>
        /// Uses the default shard frame. The second constructor takes any other frame.
        /// </summary>
        public CCMiniGlas()
            : this(GameAssets.GetItem("Scherbe"))
        {
        }

        public CCMiniGlas(CCSpriteFrame frame)
            : base(frame)
        {
        }
    }
}
