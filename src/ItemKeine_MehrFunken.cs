/*
 * Collectible items whose DoAction changes the level's dwellings, protagonists or lives; each one
 * sets the points it is worth in its constructor.
 */
using System;
using CocosSharp;
using System.Collections.Generic;
using System.Linq;

namespace FireFire
{
    public class ItemKeineFunken : ItemAction
	{
		public ItemKeineFunken()
			: base(GameAssets.GetItem("ItemFunkenGreen"))
		{
			Punkte = 50;
		}

		public override void DoAction()
		{
			foreach (var item in LM.I.Level.Wohnungen) 
			{
				item.StopFeuerwerk();
				item.GeneratesDeadFunken = true;
			}

			// After 60 seconds the dead-spark flag is cleared again on every dwelling; exceptions
			// are swallowed, so a level that has gone away by then is ignored.
			LM.I.Level.Layer.ScheduleOnce ((t)=>
			{
				try
				{
					foreach (var item in LM.I.Level.Wohnungen) 
					{
						item.GeneratesDeadFunken = false;
					}
				}
				catch {}
			}, 60);
		}
    }
	
    public class ItemMehrFunken : ItemAction
	{
		public ItemMehrFunken()
			: base(GameAssets.GetItem("ItemFunkenRed"))
		{
			Punkte = 50;
		}

		/// <summary>
		/// Clears the flag at once, which ends a running ItemKeineFunken effect early.
		/// </summary>
		public override void DoAction()
		{
			foreach (var item in LM.I.Level.Wohnungen) 
			{
				item.GeneratesDeadFunken = false;
			}
		}
	}

    public class ItemFunkenFeuerwerk : ItemAction
	{
		public int MaxFeuerwerkCount = 1;

		public ItemFunkenFeuerwerk()
			: base(GameAssets.GetItem("ItemFunkenBlack"))
		{
			Punkte = 50;
		}

		public override void DoAction()
		{
			var alle = LM.I.Level.Wohnungen;
			var feuerbare = new List<CCWohnung>();

			foreach (var item in alle)
				if (item.IsBurning)
					feuerbare.Add (item);

			// A firework starts only if some dwelling is burning and fewer than MaxFeuerwerkCount
			// fireworks are already active; the chosen dwelling's window is opened first.
			if(feuerbare.Count > 0 && GetCurrentFeuerwerkCount() < MaxFeuerwerkCount)
			{
				var index = CCRandom.Next(0, feuerbare.Count);
				var wohnung = feuerbare [index];
				wohnung.Fenster.Open ();
				wohnung.StartFeuerwerk ();
			}
		}

		public int GetCurrentFeuerwerkCount()
		{
			int result = 0;
			foreach (var item in LM.I.Level.Wohnungen)
				if (item.IsFeuerwerk)
					result += 1;

			return result;
		}
	}

    public class ItemProtagonist : ItemAction
	{
		public ItemProtagonist()
			: base(GameAssets.GetItem("ItemProtagonistPlus"))
		{
			Punkte = 160;
		}

		public override void DoAction()
		{
			// Delay, dass man eine kleine Zeitspanne hat, um von dort abzuhauen.
			LM.I.Level.Layer.ScheduleOnce ((t) => 
			{
				var p = LM.I.Level.AddProtagonist();
                p.LoadItemProperties();
			}, 0.8f);
		}
	}

    public class ItemNewLive : ItemAction
	{
		public ItemNewLive()
			: base(GameAssets.GetItem("ItemHeart"))
		{
			Punkte = 260;
		}

		public override void DoAction()
		{
			// The heart row is rebuilt right away, because the status layer only redraws when one
			// of its Update methods is called.
			LM.I.LiveCount++;
			LM.I.Level.Stage.StatusLayer.UpdateHerzenAnzeige ();
		}
	}
}
