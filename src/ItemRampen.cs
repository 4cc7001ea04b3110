/*
 * Defines five action items that change the level's ramp when collected. Each gives fixed points:
 * 200 for a longer ramp, 250 for reactive mode, 50 for the rest. The shortening, smallest and iron
 * items are penalties in effect.
 */
using CocosSharp;

namespace FireFire
{
    public class ItemLongRampe : ItemAction
	{
		public ItemLongRampe()
			: base(GameAssets.GetItem("ItemLongRampe"))
		{
			Punkte = 200;
		}

		public override void DoAction()
		{
			LM.I.Level.Rampe.MakeLonger();
		}
	}

    public class ItemShortRampe : ItemAction
	{
		public ItemShortRampe()
			: base(GameAssets.GetItem("ItemShortRampe"))
		{
			Punkte = 50;
		}

		public override void DoAction()
		{
			LM.I.Level.Rampe.MakeShorter();
		}
	}

    public class ItemExtremeShortRampe : ItemAction
	{
		public ItemExtremeShortRampe()
			: base(GameAssets.GetItem("ItemExtremeShortRampe"))
		{
			Punkte = 50;
		}

		public override void DoAction()
		{
			LM.I.Level.Rampe.MakeSmallest();
		}
	}

    public class ItemEisenRampe : ItemAction
	{
		/// <summary>
		/// So lange (Sekunden) bleibt die Rampe aus Eisen und sammelt nichts.
		/// </summary>
		private const float EisenDauer = 20;

		public ItemEisenRampe()
			: base(GameAssets.GetItem("ItemEisenRampe"))
		{
			Punkte = 50;
		}

		public override void DoAction()
		{
			// The ramp stays iron for 20 s, the time in EisenDauer.
			LM.I.Level.Rampe.SetAusEisen(EisenDauer);
		}
	}

    public class ItemReaktivRampe : ItemAction
	{
		public ItemReaktivRampe()
			: base(GameAssets.GetItem("ItemReaktivRampe"))
		{
			Punkte = 250;
		}

		public override void DoAction()
		{
			// Sets the mode directly, with no duration given here.
			LM.I.Level.Rampe.Mode = RampeMode.Reaktiv;
		}
	}
}
