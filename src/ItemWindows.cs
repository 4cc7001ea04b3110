/*
 * Defines action items that change apartment windows or fires. One item repairs a random broken
 * window and another breaks a random intact one. Two items make a window explode, with 8 or 30
 * sparks. Another toggles every intact window, and the last puts out fire in a random burning
 * apartment. Each DoAction does nothing when no apartment is picked.
 */
using System.Collections.Generic;
using System.Linq;
using CocosSharp;

namespace FireFire
{
    public class ItemNewWindow : ItemAction
	{
		/// <summary>
		/// Lets callers check whether a repair item would have anything to do.
		/// </summary>
		public static bool ExistsBrokenWindows
		{
			get { return LM.I.Level.GetBrokenWohnungen().Count > 0; }
		}

		public ItemNewWindow()
			: base(GameAssets.GetItem("ItemNewWindow"))
		{
			Punkte = 200;
		}

		public override void DoAction()
		{
			var wohnung = LM.I.Level.GetBrokenWohnungen().Zufall();
			if (wohnung != null)
				wohnung.Fenster.Repair();
		}
	}

    public class ItemBrokenWindow : ItemAction
	{
		public ItemBrokenWindow()
			: base(GameAssets.GetItem("ItemBrokenWindow"))
		{
			Punkte = 50;
		}

		public override void DoAction()
		{
			// Only intact windows are candidates, so an already broken window is never broken
			// again.
			var wohnung = LM.I.Level.Wohnungen.Where(w => !w.Fenster.IsBroken).ToList().Zufall();
			if (wohnung != null)
				wohnung.Fenster.Break();
		}
	}

    public class ItemExplodedWindow : ItemAction
	{
		private readonly int funkenZahl;

		/// <summary>
		/// The normal explosion throws 8 sparks; ItemSuperExplodedWindow passes 30.
		/// </summary>
		public ItemExplodedWindow()
			: this(GameAssets.GetItem("ItemExplodedWindow"), 8)
		{
		}

		protected ItemExplodedWindow(CCSpriteFrame frame, int funkenZahl)
			: base(frame)
		{
			this.funkenZahl = funkenZahl;
			Punkte = 50;
		}

		public override void DoAction()
		{
			// Ein noch ganzes Fenster (sonst irgendeines) explodiert
			var wohnung = LM.I.Level.Wohnungen.Where(w => !w.Fenster.IsBroken).ToList().Zufall()
				?? LM.I.Level.Wohnungen.Zufall();
			if (wohnung != null)
				wohnung.Fenster.Explode(funkenZahl);
		}
	}

    public class ItemSuperExplodedWindow : ItemExplodedWindow
	{
		public ItemSuperExplodedWindow()
			: base(GameAssets.GetItem("ItemSuperExplodedWindow"), 30)
		{
		}
	}

    public class ItemOpenCloseWindow : ItemAction
	{
		public ItemOpenCloseWindow()
			: base(GameAssets.GetItem("ItemOpenCloseWindow"))
		{
			Punkte = 50;
		}

		public override void DoAction()
		{
			// Geschlossene Fenster gehen auf, offene zu (kaputte bleiben, wie sie sind)
			foreach (var item in LM.I.Level.Wohnungen)
			{
				// Broken windows are skipped, so only intact windows switch between open and
				// closed.
				if (!item.Fenster.IsBroken)
					item.Fenster.IsOpened = !item.Fenster.IsOpened;
			}
		}
	}

    public class ItemFireDeleter : ItemAction
	{
		public static List<CCWohnung> GetBurningWohnungen()
		{
			return LM.I.Level.GetWohnungen(WSelector.Burning);
		}

		public ItemFireDeleter()
			: base(GameAssets.GetItem("ItemFireDeleter"))
		{
			Punkte = 260;
		}

		public override void DoAction()
		{
			// Picks one burning apartment at random and calls AntiBurn on it with MaxBurn.
			var wohnung = GetBurningWohnungen().Zufall();
			if (wohnung != null)
				wohnung.AntiBurn(CCWohnung.MaxBurn);
		}
	}
}
