/*
 * Per-hero jump record. AddWohnung logs each apartment contact during a jump, and Reset closes the
 * jump: it is counted as failed when no contact happened and otherwise extends the current series.
 * OvertakeTo folds the totals into a level statistic.
 */
using System;

namespace FireFire
{
	public class HeroStatistics
	{
		public readonly CCProtagonist Owner;

		public CCWohnung LastContactedWohnung { get; private set; }
		public bool HasContactedWohnung { get;  private set; }
		public bool HasContactedSameWohnung { get; private set; }
		public int SameWohnungContactsCount { get; private set; }
		public int FailedJumpsCount { get; private set; }
		public int JumpsCount { get; private set; }
		public int KilledFireCount { get; private set; }
		public int SerialJumpCount { get; private set; }
		public int MaxSerialJumps { get; private set; }

		public HeroStatistics(CCProtagonist owner)
		{
			Owner = owner;
		}

		public void AddWohnung(CCWohnung contactedWohnung)
		{
			// A null or different apartment restarts the streak at 1; contacts A, A, B give counts
			// 1, 2, 1.
			HasContactedSameWohnung = contactedWohnung != null && contactedWohnung == LastContactedWohnung;
			if (HasContactedSameWohnung)
				SameWohnungContactsCount += 1;
			else
				SameWohnungContactsCount = 1;

			HasContactedWohnung = true;
			LastContactedWohnung = contactedWohnung;


			if (contactedWohnung.BurnStufe == 1) 
				KilledFireCount += 1;
		}

		public void Reset()
		{
			// No contact since the last Reset means a failed jump: the series drops to 0 and the
			// owner is told.
			if (!HasContactedWohnung)
			{
				LastContactedWohnung = null;
				HasContactedSameWohnung = false;
				FailedJumpsCount += 1;
				SerialJumpCount = 0;

				Owner.OnJumpFailed();
			}
			else
			{
				SerialJumpCount += 1;
				// Three good jumps and then a failed one give series values 1, 2, 3, then 0,
				// leaving MaxSerialJumps at 3.
				if (SerialJumpCount > MaxSerialJumps) MaxSerialJumps = SerialJumpCount;	
			}
				
			JumpsCount += 1;
			// Cleared so the next jump must earn its own contact.
			HasContactedWohnung = false;
		}

		public void OvertakeTo(LevelStatistic levelStatistic)
		{
			if (levelStatistic != null)
			{
				levelStatistic.Jumps += JumpsCount;
				levelStatistic.FailedJumps += FailedJumpsCount;
				levelStatistic.KilledFire += KilledFireCount;

				// The counts are added, but the series maximum keeps the larger of the two values.
				levelStatistic.MaxSerialJumps = MaxSerialJumps > levelStatistic.MaxSerialJumps ? MaxSerialJumps : levelStatistic.MaxSerialJumps;
			}
		}


		public void DumpToConsole()
		{
			var s =
				"LastContactedWohnung:     " + LastContactedWohnung +
				"\r\nHasContactedWohnung:      " + HasContactedWohnung +
				"\r\nHasContactedSameWohnung:  " + HasContactedSameWohnung +
				"\r\nSameWohnungContactsCount: " + SameWohnungContactsCount +
				"\r\nFailedJumpsCount:         " + FailedJumpsCount +
				"\r\nJumpsCount:               " + JumpsCount +
				"\r\nKilledFireCount:          " + KilledFireCount +
				"\r\nSerialJumpCount:          " + SerialJumpCount +
				"\r\nMaxSerialJumps:           " + MaxSerialJumps +
				"\r\n----------------------------------------------------------------\r\n";
			Console.WriteLine(s);
		}
	}
}
