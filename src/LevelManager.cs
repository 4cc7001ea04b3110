/*
 * Holds the single game-state instance, reached through LM.I, with level number, lives and two
 * statistics objects: one for the current level and one for the whole game. Points and coins are
 * added to both at once and refresh the status layer, so Level and its Stage must be set first.
 * Reset, also run by the private constructor, starts a new game.
 */
#region Using

using CocosSharp;

#endregion



namespace FireFire
{
	public static class LM
	{
		public static LevelManager I
		{
			get
			{
				return LevelManager.Instance;
			}
		}
	}

	/// <summary>
	/// Haelt den Spielstand: Level, Leben, Statistiken, Punkte und Muenzen.
	/// </summary>
	public class LevelManager
	{
		public static readonly LevelManager Instance = new LevelManager();

		LevelManager()
		{
			Reset();
		}

		public CCWindow MainWindow { get; set; }
		public MissionBase Level { get; set; }
		public int LevelCount { get; set; }
		public int LiveCount { get; set; }
		public LevelStatistic GlobalStatistics { get; private set; }
		public LevelStatistic LevelStatistics { get; private set; }

		public void AddPunkte(int punkte, ISupportFlyingPoints quelle, bool showFlyingPoints = false)
		{
			LevelStatistics.Points += punkte;
			GlobalStatistics.Points += punkte;
			Level.Stage.StatusLayer.UpdatePunkteAnzeige();

			if (showFlyingPoints)
			{
				// Die Punkte steigen als Ziffern von der Quelle auf
				var pos = quelle.PointsPosition;
				// Each character of the signed number becomes one digit sprite, so 250 gives '+',
				// '2', '5', '0'. Each next digit moves right by the previous digit's width minus
				// WRS(6), and quelle is only read on this path.
				foreach (char zeichen in "+" + punkte)
				{
					var digit = new CCPointDigit(zeichen);
					digit.Position = pos;
					Level.Movables.Add(digit, 900);
					digit.FadeOut();
					pos = new CCPoint(pos.X + digit.ScaledContentSize.Width - StageLayerBase.WRS(6), pos.Y);
				}
			}
		}

		public void AddCoins(int anzahl)
		{
			LevelStatistics.Coins += anzahl;
			GlobalStatistics.Coins += anzahl;
			Level.Stage.StatusLayer.UpdateCoinsAnzeige();
		}

		public void RemoveCoins(int anzahl, bool updateAnzeige)
		{
			LevelStatistics.Coins -= anzahl;
			GlobalStatistics.Coins -= anzahl;
			if (updateAnzeige)
				Level.Stage.StatusLayer.UpdateCoinsAnzeige();
		}

		public void ResetLevelStatistics()
		{
			LevelStatistics = new LevelStatistic();
		}

		public void OvertakeLevelStatistics()
		{
			GlobalStatistics.Overtake(LevelStatistics);
		}

		/// <summary>
		/// Neues Spiel: Level 1, drei Leben, neue Statistiken, Rampe und Held ohne Item-Eigenschaften.
		/// </summary>
		public void Reset()
		{
			LevelCount = 1;
			LiveCount = 3;
			GlobalStatistics = new LevelStatistic();
			ResetLevelStatistics();
			CCRampe.ResetSettings();
			CCProtagonist.ResetItemProperties();
		}
	}
}
