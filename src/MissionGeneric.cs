/*
 * Level-scaled mission whose floor count and time line grow with the level counter. OnStartMission
 * sets up flammability, hidden items and one fire per floor. OnGameDuration adds random events
 * and, together with OnFireStateChanged, starts a new ignition wave through GoToNextIteration
 * while the time line runs, or the bonus phase once it has passed and the fires are out.
 * StartBonusVerteilung rewards the jump record with gems and coins, then changes the level.
 */
using System;
using CocosSharp;

namespace FireFire
{
	public class MissionGeneric : MissionBase
	{
		public MissionGeneric(StageLayer layer)
			: base(layer)
		{
			// Two floors plus one per two levels, capped at seven: a level count of 4 gives 4
			// floors, and 10 or more gives 7.
			int extensionCount = 2 + LevelManager.Instance.LevelCount / 2;

			EtagenAnzahl = (extensionCount > 7 ? 7 : extensionCount);
			FensterProEtage = 5;

			// Ten seconds per floor on top of 30, so seven floors give 100 s.
			LevelTimeLine = TimeSpan.FromSeconds(30 + (EtagenAnzahl * 10));
		}

		public override void OnStartMission()
		{
			BlockAllFenster();
			foreach (CCWohnung wohnung in Wohnungen)
			{
				if (EtagenAnzahl <= 6)
					wohnung.Settings.IsInflamebleByFunken = CCRandom.GetRandomInt(0, 1) != 0;

				else if (EtagenAnzahl == 7)
					wohnung.Settings.IsInflamebleByFunken = CCRandom.GetRandomInt(0, 2) != 0;

				// The spark chance rises by two per floor.
				wohnung.Settings.FunkenChance += EtagenAnzahl * 2;

				// Im zweiten Iterationszyklus sind die Fenster immer inflammierbar
				if (IsWiederholtesStockwerkLevel)
					wohnung.Settings.IsInflamebleByFunken = true;

				if (LevelIteration == 1)
					wohnung.HiddenItem = new ItemCoin();
			}

			for (int i = 0; i < EtagenAnzahl; i++)
			{
				CCWohnung zufallWohnung;

				// Picks a random one of the five apartments on floor i, so the loop seeds one fire
				// per floor.
				if (!IsWiederholtesStockwerkLevel) zufallWohnung = GetWohnung(CCRandom.GetRandomInt(0, 4), i);
				else
				{
					// In repeated-floor levels the target is any non-burning apartment instead.
					zufallWohnung = GetWohnungen(WSelector.NotBurning).Zufall();
					zufallWohnung.Burn(1);
				}


				// zufallWohnung is declared inside the loop body, so each delayed callback keeps
				// its own apartment.
				ScheduleOnce(t =>
				{
					int anzahl = (LM.I.LevelCount > 3 ? 3 : 2);
					AnzuendeMitWarning(zufallWohnung, anzahl, 1.7f);

					ScheduleOnce(t2 =>
					{
						if (EtagenAnzahl > 3)
						{
							// The draw range narrows as floors grow: at 7 floors it runs from 0 to
							// 6, making a break likelier than at 4 floors with 0 to 9.
							if (CCRandom.GetRandomInt(0, 13 - EtagenAnzahl) == 0) zufallWohnung.Fenster.Break();
						}
					}, 1.3f);
				}, CCRandom.GetRandomFloat(0.2f, 3.2f));
				// Runs at once, before the delayed ignition.
				zufallWohnung.Burn(0);
			}


			// The delay scales by 1.3 s per floor, for example 9.1 s at seven floors.
			if (IsWiederholtesStockwerkLevel && LM.I.LevelCount > 2)

				ScheduleOnce(t =>
				{
					GetWohnungen(WSelector.Burning).Zufall().Fenster.Break();

					if (EtagenAnzahl > 6)
					{
						var wohnung = GetWohnungen(WSelector.NotBurning).Zufall();
						wohnung.Fenster.Break();
						wohnung.Burn(CCWohnung.MaxBurn);
					}
				}, (1.3f * EtagenAnzahl));


			if (LM.I.LevelCount > 10)
				ScheduleOnce(t =>
				{
					// The explosion argument grows with the level: level 12 gives 2.
					GetZufallWohnung().Fenster.Explode(LM.I.LevelCount / 2 - 4);
				}, 6f);

			if (LevelIteration == 1)
				GetZufallWohnung().HiddenItem = new ItemSpeedUp();
		}


		/// <summary>
		/// Time of the last ignition wave; its default value lets the first call through.
		/// </summary>
		DateTime wiedereintritt;
		void GoToNextIteration()
		{
			// Calls less than 6 s apart are ignored, so the two callers cannot start overlapping
			// waves.
			if (DateTime.UtcNow - wiedereintritt < TimeSpan.FromSeconds(6)) return;
			wiedereintritt = DateTime.UtcNow;


			LevelIteration += 1;

			// Half the floors, at least one: 7 floors ignite 3 apartments, and 1 floor ignites 1.
			var zwischenwert = EtagenAnzahl / 2;
			zwischenwert = zwischenwert == 0 ? 1 : zwischenwert;

			for (int i = 0; i < zwischenwert; i++)
			{
				var zufall = GetWohnungen(WSelector.NotBurning).Zufall();
				var anzahl = (LM.I.LevelCount > 3 ? 3 : 2);
				AnzuendeMitWarning(zufall, anzahl, CCRandom.GetRandomFloat(1f, 3f));

				if (LM.I.LevelCount > 2)
					ScheduleOnce(t => {
						if (zufall != null) zufall.Fenster.Break();
					}, CCRandom.GetRandomFloat(2f, 4f));
			}
		}



		public override void OnGameDuration()
		{
			// Outside the bonus phase, 100 coins are spent on a reward thrown from a window 1.5 s
			// later.
			if (LM.I.GlobalStatistics.Coins >= 100 && !InBonusModus)
			{
				LM.I.RemoveCoins(100, true);
				OsSound.PlaySound("TimDamTimDam");

				if (GameController.IsFullVersion)
					ScheduleOnce(t =>
					{
						var diamant = ItemGenerator.GenerateItem("ItemNewLive");
						GetZufallWohnung().ThrowOutOfWindow(diamant);
					}, 1.5f);

				else
					ScheduleOnce(t =>
					{
						var diamant = ItemEdelstein.GetEdelStein(EdelsteinTyp.Violet);
						GetZufallWohnung().ThrowOutOfWindow(diamant);
						
					}, 1.5f);
			}



			// Each random event fires only when its draw hits one exact value, so any single call
			// rarely triggers it.
			if (CCRandom.GetRandomInt(0, 50) == 30)
				GetZufallWohnung().ThrowOutOfWindow(new ItemBottle());



			if (EtagenAnzahl > 2)
			{
				var roll = CCRandom.GetRandomInt(0, 100);

				if (CCRandom.GetRandomInt(0, 80) == 64)
					GetZufallWohnung().Fenster.Open();

				if (roll == 49 && LM.I.LevelCount > 2)
					GetZufallWohnung().ThrowOutOfWindow(ItemGenerator.GenerateItem("BasketBall"));


				if (CCRandom.GetRandomInt(0, 30) == 25)
				{
					var opened = GetWohnungen(WSelector.Opened).Zufall();
					if (opened != null) opened.Fenster.Close();
				}
			}



			if (EtagenAnzahl > 3)
			{
				var roll = CCRandom.GetRandomInt(0, 100);
				if (roll == 99)
					GetZufallWohnung().ThrowOutOfWindow(ItemGenerator.GenerateItem("Tv"));
				else if (roll == 48)
				{
					var opened = GetWohnungen(WSelector.Opened).Zufall();
					if (opened != null) opened.Fenster.Close();
				}
			}

			if (EtagenAnzahl > 4)
			{
				var roll = CCRandom.GetRandomInt(0, 100);



				if (roll == 96)
				{
					var item = ItemGenerator.GenerateRandomGoodActionItem(false);
					CCPhysicsSprite sprite;

					if (GetRandomBool()) sprite = new ItemWaschMaschine();
					else sprite = new ItemHerd(item);

					GetZufallWohnung().ThrowOutOfWindow(sprite);
				}
				else if (roll == 57)
					GetZufallWohnung().ThrowOutOfWindow(new ItemGuitar());
			}








			// Waves and the bonus start only after 10 s of level time and 6 s since the last wave,
			// and only when no apartment is burning.
			if (DateTime.UtcNow - wiedereintritt > TimeSpan.FromSeconds(6) && LevelDuration > TimeSpan.FromSeconds(10))
				if (!IsLevelTimeLinePassed && !InBonusModus && GetWohnungen(WSelector.Burning).Count < 1)
				{
					GoToNextIteration();
				}
				else if (IsLevelTimeLinePassed && !InBonusModus && GetWohnungen(WSelector.Burning).Count < 1)
				{
					StartBonusVerteilung();
				}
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

			// When a window explodes by something other than the hero, the apartment can no longer
			// ignite in any way.
			if (!woEvent.BurnedDownByHero && woEvent.Wohnung.Fenster.IsExploded)
			{
				woEvent.Wohnung.Settings.IsInflamebleByFunken = false;
				woEvent.Wohnung.Settings.IsInflamebleByNachbar = false;
				woEvent.Wohnung.Settings.IsInflamebleByMyself = false;
			}



			// With the time line passed and nothing burning, the bonus starts. Before it passes, a
			// drop below two burning apartments that was not an increase starts the next wave.
			if (woEvent.IsNothingBurning && IsLevelTimeLinePassed)
				StartBonusVerteilung();



			else if (!IsLevelTimeLinePassed && !woEvent.Encreased && GetWohnungen(WSelector.Burning).Count < 2)
				GoToNextIteration();
		}


		void StartBonusVerteilung()
		{
			// This guard keeps the periodic check and a fire event from running the bonus twice.
			if (InBonusModus) return;
			SwitchToBonusModus();

			var failedJumps = LM.I.LevelStatistics.FailedJumps;
			var heroJumps = LM.I.LevelStatistics.Jumps;
			var heroMaxSerialJumps = LM.I.LevelStatistics.MaxSerialJumps;

			try
			{
				// The totals add each hero's own jump record; any exception here is ignored and
				// the partial sums are kept.
				foreach (CCProtagonist hero in Protagonisten)
				{
					failedJumps += hero.ContactInfo.FailedJumpsCount;
					heroJumps += hero.ContactInfo.JumpsCount;
					heroMaxSerialJumps += hero.ContactInfo.MaxSerialJumps;
				}
			}
			catch { }

			// The success ratio is scaled by the series sum. For example, 20 jumps with 5 failed
			// give 0.75, and a series sum of 6 then yields 4 gems, capped at 5.
			var droppedJumpsRelation = (1 - (double)failedJumps / heroJumps);
			int diamantCount = (int)(heroMaxSerialJumps * droppedJumpsRelation);

			diamantCount = diamantCount > 5 ? 5 : diamantCount;

			// Gem i comes from GenerateBonusDiamant in the order yellow, green, red, blue, then
			// violet.
			for (int i = 1; i <= diamantCount; i++)
			{
				var zufall = GetZufallWohnung();
				var diamant = GenerateBonusDiamant(i);

				ScheduleOnce(t =>
				{
					zufall.Fenster.Open();
					ScheduleOnce(t2 => zufall.ThrowOutOfWindow(diamant), CCRandom.GetRandomFloat(0.5f, 1.5f));

				}, CCRandom.GetRandomFloat(0.8f, 3.5f));
			}

			// Up to 15 coin drops, cut to 60 percent when not the full version, so 15 becomes 9.
			var plus = Wohnungen.Count > 15 ? 15 : Wohnungen.Count;

			if (!GameController.IsFullVersion) plus = (int)(plus * 0.6f);

			for (int i = 0; i < plus; i++)
			{
				CCWohnung zufallWohnung = GetZufallWohnung();
				ScheduleOnce(t =>
				{
					zufallWohnung.Fenster.Open();
					ScheduleOnce(t2 =>
					{
						// With three or fewer gems every drop is coins; above that, coins or a
						// money bag are picked at random.
						bool mixedCoins = diamantCount > 3 ? CCRandom.GetRandomInt(0, 2) != 0 : true;

						if (mixedCoins)
						{
							// The coin draw's upper bound is the gem count clamped to the range 1
							// to 3.
							var d = diamantCount > 0 ? diamantCount : 1;
							d = d > 3 ? 3 : d;
							var count = CCRandom.GetRandomInt(0, d);
							zufallWohnung.ThrowOutOfWindow(ItemGenerator.GenerateCoins(count));
						}
						else
						{
							// A bag holds the gem count plus a random extra of up to that count
							// again.
							var moneyCount = diamantCount + CCRandom.GetRandomInt(0, diamantCount);
							var moneySack = ItemMoneyBag.Generate(moneyCount);
							moneySack.IsPlatzbar = false;
							zufallWohnung.ThrowOutOfWindow(moneySack);
						}
					}, CCRandom.GetRandomFloat(0.5f, 1.3f));
				},
					CCRandom.GetRandomFloat(0.8f, 3.5f));
			}
			ScheduleOnce(t =>
			{
				foreach (CCWohnung w in Wohnungen)
				{
					if (w.Fenster.IsOpened)
						ScheduleOnce(t2 => w.Fenster.Close(), CCRandom.GetRandomFloat(0.1f, 2.5f));
				}
			}, 4);
			// The level change at 8 s follows the window closing started at 4 s.
			Layer.ScheduleOnce(t => BEGIN_CHANGE_LEVEL(), 8);
		}

		CCPhysicsSprite GenerateBonusDiamant(int nr)
		{
			// Numbers above 4 all map to violet.
			switch (nr)
			{
				case 1: return ItemEdelstein.GetEdelStein(EdelsteinTyp.Yellow);
				case 2: return ItemEdelstein.GetEdelStein(EdelsteinTyp.Green);
				case 3: return ItemEdelstein.GetEdelStein(EdelsteinTyp.Red);
				case 4: return ItemEdelstein.GetEdelStein(EdelsteinTyp.Blue);
				default: return ItemEdelstein.GetEdelStein(EdelsteinTyp.Violet);
			}
		}
	}
}
