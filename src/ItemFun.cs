using System;
using Box2D.Dynamics;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Spaß-Items (Münzen, Melonen, Fernseher ...), die aus dem Fenster fliegen und an Rampe und Boden zerbrechen.
    /// </summary>
    public abstract class ItemFun : ItemBase
    {
        private readonly object[] bonusItems;

        protected ItemFun(CCSpriteFrame frame, float refScale, params object[] bonusItems)
            : base(frame)
        {
            // Keeps the constructor scale separately, since Scale itself can be changed later.
            MyRefScale = refScale;
            Scale = refScale;
            this.bonusItems = bonusItems;
        }

        public float MyRefScale { get; private set; }

        protected bool HatteBodenKontakt { get; set; }

        protected void GenerateBonusItemsAfterDestroy()
        {
            GenerateBonusItems(bonusItems);
        }

        /// <summary>
        /// Beträge der relativen Geschwindigkeit (m/s) zwischen mir und dem anderen Körper, je Achse.
        /// </summary>
        protected CCPoint GetCollisionVector(b2Fixture other)
        {
            // Example: own velocity (2, -3) and other (-1, 4) give (3, 7).
            var meine = Body.LinearVelocity;
            var andere = other.Body.LinearVelocity;
            return new CCPoint(Math.Abs(meine.x - andere.x), Math.Abs(meine.y - andere.y));
        }
    }
}
