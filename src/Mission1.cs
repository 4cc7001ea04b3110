/*
 * Scripted two-floor mission that hides a coin in each apartment, then ignites a central apartment
 * and then a side one. It ends the game when all apartments burn. Once nothing burns, it starts a
 * bonus phase that throws out gems and coins before moving to the next level.
 */
using System;
using CocosSharp;
namespace FireFire
{
	public class Mission1 : MissionBase
	{
		public Mission1(StageLayer spielLayer)
			: base(spielLayer)
		{
			EtagenAnzahl = 2;

			LevelTimeLine = TimeSpan.FromSeconds(38);
		}

		public override void OnStartMission()
		{
			BlockAllFenster();

			foreach (CCWohnung wohnung in Wohnungen)
			{
				wohnung.Settings.IsInflamebleByFunken = GetRandomBool();
				wohnung.HiddenItem = new ItemCoin();
			}

			// Zentraler Brand
			var central = GetWohnung(2, 1);
			// After 1.5 s the central apartment ignites, and 5 s later one of its two side
			// neighbours follows, picked at random.
			ScheduleOnce(
				t =>
				{
					AnzuendeMitWarning(central, 3, 1.5f);
					ScheduleOnce(
						t2 =>
						{
							// eine Randbrand
							var nebenWohnung = GetRandomBool() ? 1 : 3;
							AnzuendeMitWarning(GetWohnung(nebenWohnung, 1), 1, 1.5f);
						}, 5f);

					// Runs right after the central fire is set, so the money bag goes to an
					// apartment not yet burning.
					GetWohnungen(WSelector.NotBurning).Zufall().HiddenItem = new ItemMoneyBag(5);
				},
				1.5f);

			ItemTurbine.Generate();
		}

		public override void OnFireStateChanged(WohnungEventArgs woEvent)
		{
			if (woEvent.IsEverythingBurning)
			{
				BEGIN_GAME_OVER();
				return;
			}

			AddCalculatedLoeschPoints(woEvent);
			GenerateDifferentStuffByLogic(woEvent);

			if (woEvent.IsNothingBurning)
				StartBonusVerteilung();
		}

		void StartBonusVerteilung()
		{
			SwitchToBonusModus();

			// Throws one yellow gem per iteration, each followed 1.2 s later by three coins from
			// another random apartment.
			for (int i = 1; i <= LevelIteration; i++)
			{
				var zufallWohnung = GetZufallWohnung();
				var diamant = ItemEdelstein.GetEdelStein(EdelsteinTyp.Yellow);

				ScheduleOnce(t =>
				{
					zufallWohnung.ThrowOutOfWindow(diamant);
					ScheduleOnce(t2 => GetZufallWohnung().ThrowOutOfWindow(ItemGenerator.GenerateCoins(3)), 1.2f);
				}, CCRandom.GetRandomFloat(1.5f, 4.5f));
			}
			ScheduleOnce(t =>
			{
				foreach (CCWohnung w in Wohnungen)
				{
					if (w.Fenster.IsOpened)
						ScheduleOnce(t2 => w.Fenster.Close(), CCRandom.GetRandomFloat(0.1f, 2.5f));
				}
			}, 5);
			 // The level change at 7 s comes after the window closing that starts at 5 s, with
			 // random delays of up to 2.5 s.
			 Layer.ScheduleOnce(t => BEGIN_CHANGE_LEVEL(), 7);
		}
	}
}
