using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Basis aller Items, die von der Rampe gesammelt (oder abgewiesen) werden.
    /// </summary>
    public abstract class ItemBase : CCFadebleSprite, ICollectable, ISupportFlyingPoints
    {
        /// <summary>
        /// Items are uncollectable unless a subclass sets IsCollectAllowed.
        /// </summary>
        protected ItemBase(CCSpriteFrame frame)
            : base(frame)
        {
        }

        /// <summary>
        /// Nur erlaubt gesammelt (Aktions-Items, Muenzen, Geldsack); Spass-Items zerbrechen auf der Rampe (NotCollected).
        /// </summary>
        public bool IsCollectAllowed { get; set; }

        public int Punkte { get; set; }

        public abstract void Collected();

        public abstract void NotCollected();

        public virtual CCPoint PointsPosition
        {
            get { return Position; }
        }

        /// <summary>
        /// Wirft nach der Zerstörung die Bonus-Items (Namen für ItemGenerator) an dieser Stelle aus,
        /// ohne Liste (null) ein bis fünf Münzen.
        /// </summary>
        protected void GenerateBonusItems(object[] bonusItems)
        {
            if (bonusItems != null)
            {
                foreach (var item in bonusItems)
                {
                    // Each entry is passed as its ToString to ItemGenerator, so any object whose
                    // text is an item name works.
                    var sprite = ItemGenerator.GenerateItem(item.ToString());
                    sprite.Position = this.Position;
                    // Every spawned item starts at this item's position and joins the level's
                    // movables.
                    LM.I.Level.Movables.Add(sprite);
                }
            }
            else
            {
                var count = CCRandom.GetRandomInt(1, 5);
                for (int i = 0; i < count; i++)
                {
                    var sp = new ItemCoin();
                    sp.Position = this.Position;
                    LM.I.Level.Movables.Add(sp);
                }
            }
        }
    }
}
