/*
 * Five item types, each of which calls one gravity or reco adjustment on every protagonist
 * returned by GetProtagonisten when the item is collected. They differ only in sprite, the method
 * they call and the points they award.
 */
using CocosSharp;

namespace FireFire
{
    public class ItemSpeedUp : ItemAction
	{
		public ItemSpeedUp()
			: base(GameAssets.GetItem("ItemBlitz"))
		{
            // The speed-up and reco-down items are worth 250 points; the other three are worth 50.
            Punkte = 250;
		}

        public override void DoAction()
        {
            foreach (var protagonist in GetProtagonisten())
            {
                protagonist.EncreaseGravity();
            }
        }
    }

    public class ItemSpeedDown : ItemAction
    {
		public ItemSpeedDown()
			: base(GameAssets.GetItem("ItemBlitzRed"))
		{
			Punkte = 50;
		}

        public override void DoAction()
        {
            foreach (var protagonist in GetProtagonisten())
            {
                protagonist.DecreaseGravity();
            }
        }
    }

    public class ItemRecoUp : ItemAction
    {
		public ItemRecoUp()
			: base(GameAssets.GetItem("ItemRecoRed"))
		{
			Punkte = 50;
		}

        public override void DoAction()
        {
            foreach (var protagonist in GetProtagonisten())
            {
                protagonist.EncreaseReco();
            }
        }
    }

    public class ItemRecoUpStrong : ItemAction
    {
		public ItemRecoUpStrong()
			: base(GameAssets.GetItem("ItemRecoBlack"))
		{
			Punkte = 50;
		}

        public override void DoAction()
        {
            foreach (var protagonist in GetProtagonisten())
            {
                // EncreaseRecoStrong is a separate method from EncreaseReco, so the black item
                // applies its own adjustment rather than the red one twice.
                protagonist.EncreaseRecoStrong();
            }
        }
    }

    public class ItemRecoDown : ItemAction
    {
		public ItemRecoDown()
			: base(GameAssets.GetItem("ItemReco"))
		{
			Punkte = 250;
		}

        public override void DoAction()
        {
            foreach (var protagonist in GetProtagonisten())
            {
                protagonist.DecreaseReco();
            }
        }
    }
}
