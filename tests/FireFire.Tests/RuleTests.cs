/*
 * The rules the jobs rest on are tested here by calling the game's code directly, with few or no
 * frames: the scoring of put-out fires, item choice by name and at random, statistics carried from
 * level to global, a font's frames and the high-score line formats. Most tests still create a Game
 * first so that MainActivity sets the game up. LM.I, its statistics and HighScore.Instance carry
 * from one test to the next, so tests either reset them or check only what their own steps add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CocosSharp;
using Xunit;

namespace FireFire.Tests
{
    // The rules the jobs rest on: points, item choices, statistics and the high-score lines.
    public class RuleTests
    {
        // Game's static constructor points CCUserDefault and the score URL at the test's own places before any game code runs.
        static RuleTests()
        {
            Assert.NotNull(Game.DataFolder);
        }

        // The hero flies into a window burning at stage 1 and out again: the apartment puts the fire out.
        static int PutOut(CCProtagonist hero, CCWohnung wohnung)
        {
            wohnung.Burn(1);
            int before = LM.I.GlobalStatistics.Points;
            // The apartment's contact handlers are called directly with its first fixture and the
            // hero's main fixture and no contact; entering and leaving the window puts out a
            // stage-1 fire.
            wohnung.OnBeginContact(wohnung.Body.FixtureList, hero.MainFixture, null);
            wohnung.OnEndContact(wohnung.Body.FixtureList, hero.MainFixture, null);
            Assert.False(wohnung.IsBurning);
            // The points this put-out earned, as the difference in the global total.
            return LM.I.GlobalStatistics.Points - before;
        }

        [Fact]
        public void AFireScores10Plus10PerSerialJumpTimes2Point5Or5ForTheSameApartment()
        {
            var g = Game.StartLevel();
            var hero = g.Level.Protagonisten[0];
            hero.Body.SetActive(false);
            CCWohnung a = g.Level.GetWohnung(0, 0), b = g.Level.GetWohnung(4, 0);
            var jumps = hero.ContactInfo;

            // The first put-out of a series is worth 10.
            Assert.Equal(10, PutOut(hero, a));
            jumps.Reset(); // back on the ramp: a serial jump
            // A second apartment in the series earns 10 + 1 × 10 = 20.
            Assert.Equal(20, PutOut(hero, b));
            jumps.Reset();
            Assert.Equal(75, PutOut(hero, b)); // (10 + 2 * 10) * 2.5
            jumps.Reset();
            Assert.Equal(200, PutOut(hero, b)); // (10 + 3 * 10) * 5
            jumps.Reset();
            jumps.Reset(); // a jump without a window ends the series
            // After a jump without a window the series starts again at 10.
            Assert.Equal(10, PutOut(hero, b));
        }

        [Theory]
        [InlineData("ItemNewWindow", typeof(ItemNewWindow))]
        [InlineData("ItemEisenRampe", typeof(ItemEisenRampe))]
        [InlineData("Guitar", typeof(ItemGuitar))]
        [InlineData("Feuerwehrauto", typeof(CCMiniGlas))]
        [InlineData("", typeof(CCMiniGlas))]
        [InlineData(null, typeof(CCMiniGlas))]
        public void GenerateItemMakesTheNamedItemElseGlassShards(string name, Type expected)
        {
            new Game();
            // Guitar maps to ItemGuitar; an unknown name, an empty string and null each give
            // CCMiniGlas.
            Assert.IsType(expected, ItemGenerator.GenerateItem(name));
        }

        [Fact]
        public void AGoodItemIsNeverBadAndANewWindowOnlyComesForABrokenOne()
        {
            var g = Game.StartLevel();
            Assert.False(g.Level.Rampe.IsFullSize()); // a full ramp turns the long-ramp choice into a bad item
            // At the start of the level no window is broken.
            Assert.False(ItemNewWindow.ExistsBrokenWindows);
            var bad = new[] { typeof(ItemBrokenWindow), typeof(ItemExplodedWindow), typeof(ItemSuperExplodedWindow), typeof(ItemShortRampe),
                typeof(ItemExtremeShortRampe), typeof(ItemRecoUp), typeof(ItemRecoUpStrong), typeof(ItemSpeedDown), typeof(ItemFunkenFeuerwerk) };
            // Each call draws 300 random good items; the last check depends on that many draws
            // hitting ItemNewWindow at least once.
            Func<List<Type>> draw = () => Enumerable.Range(0, 300).Select(i => ItemGenerator.GenerateRandomGoodActionItem().GetType()).ToList();

            var drawn = draw();
            Assert.DoesNotContain(drawn, bad.Contains);
            Assert.DoesNotContain(typeof(ItemNewWindow), drawn);

            // Breaking one window gives the generator a broken window to replace.
            g.Level.GetWohnung(0, 0).Fenster.Break();
            drawn = draw();
            Assert.DoesNotContain(drawn, bad.Contains);
            Assert.Contains(typeof(ItemNewWindow), drawn);
        }

        // A level: a new hero's jumps ('x' hits a fire at stage 1, '-' misses), his statistic given to the level when
        // he dies, points, then the level change as MissionBase makes it.
        static void PlayLevel(CCWohnung wohnung, string jumps, int points)
        {
            // A fresh hero whose ContactInfo counts the jumps of this level.
            var hero = new CCProtagonist();
            foreach (char jump in jumps)
            {
                if (jump == 'x')
                {
                    wohnung.Burn(1);
                    // An 'x' lights a stage-1 fire and records the apartment as hit in the current
                    // jump.
                    hero.ContactInfo.AddWohnung(wohnung);
                }
                // Each character ends one jump, with or without a hit.
                hero.ContactInfo.Reset();
            }
            // Order matters: the hero's counts go into the level, then the points, then the level
            // into the global total, then the level is cleared.
            hero.ContactInfo.OvertakeTo(LM.I.LevelStatistics);
            LM.I.AddPunkte(points, null);
            LM.I.OvertakeLevelStatistics();
            LM.I.ResetLevelStatistics();
        }

        [Fact]
        public void LevelStatisticsAddUpAtALevelChangeAndPointsStay()
        {
            var g = Game.StartLevel();
            g.Level.Protagonisten[0].Body.SetActive(false);
            // Clears statistics left by earlier tests and the running level, so the totals below
            // come only from the two played levels.
            LM.I.Reset();
            PlayLevel(g.Level.GetWohnung(0, 0), "xx-xxx-", 120);
            PlayLevel(g.Level.GetWohnung(0, 0), "x-xx", 80);

            var total = LM.I.GlobalStatistics;
            // "xx-xxx-" gives 7 jumps, 2 misses, 5 fires and a best series of 3; "x-xx" gives 4,
            // 1, 3 and 2; together 11, 3, 8, the larger series 3, and 120 + 80 points.
            Assert.Equal((11, 3, 8, 3, 200), (total.Jumps, total.FailedJumps, total.KilledFire, total.MaxSerialJumps, total.Points));
            var level = LM.I.LevelStatistics;
            // After the change every level count is back to zero.
            Assert.Equal((0, 0, 0, 0, 0), (level.Jumps, level.FailedJumps, level.KilledFire, level.MaxSerialJumps, level.Points));
        }

        [Fact]
        public void AFontIsReadFromItsFramesOneSignEach()
        {
            new Game();
            var gold = GameAssets.GetFont("gold");
            // The gold font holds '+' and the ten digits, sorted here by character.
            Assert.Equal("+0123456789", string.Concat(gold.Keys.OrderBy(c => c)));
            // Each sign takes its frame named after the font and the sign.
            Assert.Equal("gold-7.png", gold['7'].TextureFilename);
        }

        [Fact]
        public void OnlineLinesAreReadWithTheirEncodedNamesAndMalformedOnesSkipped()
        {
            // Fields are Type|Id|Name|Score|City, with name and city URL-encoded so a '|' inside a
            // name does not split the line.
            string raw = "WorldBest|ab12|" + WebUtility.UrlEncode("Zoë | Ann") + "|4200|" + WebUtility.UrlEncode("Köln am Rhein") + "\r\n"
                + "LastHour|cd34|Bob|17|\n\n"
                + "nonsense\n" + "Yesterday|x|Eve|5|Y\n" + "LastDay|x|Eve|many|Y\n" + "LastWeek|x|Eve|5\n" + "LastWeek|x|Eve|5|Y|Z";

            var list = HighScore.ParseOnlineList(raw);

            // Only the first two lines are read; of the rest, the blank lines, a line with no
            // fields, a type the list does not take, a score that is not a number, four fields and
            // six fields are each skipped.
            Assert.Equal(2, list.Count);
            Assert.Equal((HighScoreType.WorldBest, "ab12", "Zoë | Ann", 4200, "Köln am Rhein"), (list[0].Type, list[0].OnlineId, list[0].Name, list[0].Score, list[0].City));
            // A trailing empty field gives an empty city.
            Assert.Equal((HighScoreType.LastHour, "cd34", "Bob", 17, ""), (list[1].Type, list[1].OnlineId, list[1].Name, list[1].Score, list[1].City));
        }

        [Fact]
        public void TheLocalListIsKeptAsNameScoreLinesBestFirst()
        {
            new Game();
            HighScore.Instance.AddScore("Karl|Otto", 95);
            HighScore.Instance.AddScore("Ölfeuer Öde", 96);
            // Writes the list under the FireFire_LocalScores key of CCUserDefault, one name|score
            // line per entry.
            HighScore.Instance.SaveLocalList();

            // read back as HighScore reads them at the start: the score after the last '|'
            var read = CCUserDefault.SharedUserDefault.GetStringForKey("FireFire_LocalScores", "").Split('\n')
                .Select(l => (l.Substring(0, l.LastIndexOf('|')), int.Parse(l.Substring(l.LastIndexOf('|') + 1)))).ToList();
            // The lines come back in the same order as LocalScores.
            Assert.Equal(HighScore.Instance.LocalScores.Select(s => (s.Name, s.Score)), read);
            Assert.Equal(read.OrderByDescending(s => s.Item2), read);
            // A '|' in a name survives, because only the last '|' of a line separates the score.
            Assert.Contains(("Karl|Otto", 95), read);
            Assert.Contains(("Ölfeuer Öde", 96), read);
        }
    }
}
