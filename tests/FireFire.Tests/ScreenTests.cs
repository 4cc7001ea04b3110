/*
 * The screens around a level are driven through MainActivity and the views it shows: the name
 * dialog is found as Activity.Top, its views through Screen.Views, and the game's screens by the
 * first child of the running scene. Some tests go outside the process: an HttpListener takes a
 * score post on Game.ScorePort, and ScoreServer.dll and Play.dll run as child processes from the
 * test's base directory, each stopped in a finally block or after a timeout. Since HighScoreLayer
 * loads online data on a worker thread, its waits count real time rather than game frames.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Widget;
using CocosDenshion;
using CocosSharp;
using FireFire.Play;
using FireFire.UI;
using Xunit;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace FireFire.Tests
{
    // The screens around a level: the name dialog, the high-score lists, pause and exit.
    public class ScreenTests
    {
        // A level whose last hero falls onto the street, away from the ramp, with the given points.
        static Game GameOverWith(int points)
        {
            var game = Game.StartLevel();
            // The points go into the global total before the fall ends the game.
            LM.I.AddPunkte(points, null);
            // With one life left, a single fall ends the game.
            LM.I.LiveCount = 1;
            // The hero falls onto the street at (100, 400) at 5 m/s, away from the ramp.
            game.Place(game.Level.Protagonisten[0], new CCPoint(100, 400), 0, -5);
            Assert.True(game.RunUntil(() => LM.I.LiveCount == 0, 3));
            return game;
        }

        static bool Shows<T>(Game game, string text) where T : CCNode
        {
            // A node shows the text when it is a label with that text or has one among its direct
            // children.
            return game.Nodes<T>().Any(n => n is CCLabelTtf l ? l.Text == text : n.Children.OfType<CCLabelTtf>().Any(l => l.Text == text));
        }

        // Runs frames until the condition holds, for at most the given seconds of real time (HighScoreLayer loads on a worker thread).
        static bool RunUntilLoaded(Game game, Func<bool> condition, double seconds)
        {
            var clock = Stopwatch.StartNew();
            // Each frame is followed by a millisecond of sleep so the loader thread gets time; the
            // condition is checked once more after the time runs out.
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                game.Run(Game.Frame);
                Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>
        /// The first child of the running scene tells which screen is showing.
        /// </summary>
        static bool InHighScores(Game game) { return game.Scene.Children.FirstOrDefault() is HighScoreLayer; }

        static bool InMenu(Game game) { return game.Scene.Children.FirstOrDefault() is MainMenuLayer; }

        // The centre of the burning hole below the menu label with the given frame, as this game lays the menu out.
        static CCPoint MenuHole(Game game, string label)
        {
            float y = game.Nodes<CCSprite>().First(s => s.SpriteFrame?.TextureFilename == label + ".png").PositionY;
            // The hole nearest in height to the label; the point is returned rather than tapped so
            // it can be sent to another process.
            return game.Nodes<CCBrandloch>().OrderBy(h => Math.Abs(h.PositionY - y)).First().BoundingBoxTransformedToWorld.Center;
        }

        [Fact]
        public void GameOverFrom100PointsAsksForANameThenShowsTheHighScores()
        {
            var low = GameOverWith(40);
            // With 40 points no name is asked: the high scores follow and MainActivity stays on
            // top.
            Assert.True(low.RunUntil(() => InHighScores(low), 15));
            Assert.IsType<MainActivity>(Activity.Top);

            var game = GameOverWith(150);
            Assert.True(game.RunUntil(() => Activity.Top is HighScoreInputActivity, 10));
            var dialog = Activity.Top;
            int score = LM.I.GlobalStatistics.Points;
            var name = Screen.Views<EditText>(dialog).Single();
            // The dialog's only button that is not a check box is the one that confirms the name.
            var ready = Screen.Views<Button>(dialog).Single(b => !(b is CheckBox));
            foreach (var blank in new[] { "", "  " })
            {
                name.Text = blank;
                ready.PerformClick();
                // An empty or blank name keeps the dialog open.
                Assert.Same(dialog, Activity.Top);
            }
            name.Text = "Brandmeister";
            ready.PerformClick();
            Assert.IsType<MainActivity>(Activity.Top);
            // The score entered under the name is the global total read while the dialog was open.
            Assert.Contains(HighScore.Instance.LocalScores, s => s.Name == "Brandmeister" && s.Score == score);
            Assert.True(game.RunUntil(() => InHighScores(game), 5));

            // a game lost to the fire before any jump
            var burnt = Game.StartLevel();
            LM.I.AddPunkte(150, null);
            burnt.Level.Protagonisten[0].Body.SetActive(false);
            foreach (var w in burnt.Level.Wohnungen)
                w.Burn(1);
            Assert.True(burnt.RunUntil(() => Activity.Top is HighScoreInputActivity, 10));
            // With no jumps the dialog reports an effectivity of 0%.
            Assert.Contains(Screen.Views<TextView>(Activity.Top), v => v.Text.EndsWith("Effectivity: 0%"));
        }

        [Fact]
        public void TheHighScoreScreenShowsTheLocalAndOnlineListsAndLeadsBackToTheMenu()
        {
            var game = new Game();
            game.Choose("HighScore");
            // No server listens on the score port yet, so the screen reports the failed load.
            Assert.True(RunUntilLoaded(game, () => Shows<CCLabelTtf>(game, "Couldn't load online data!"), 10));
            game.Choose();
            Assert.True(game.RunUntil(() => InMenu(game), 1));

            // a score from a device with a decimal comma still sends its place with decimal points
            var culture = Thread.CurrentThread.CurrentCulture;
            var listener = new System.Net.HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Game.ScorePort + "/");
            listener.Start();
            try
            {
                // The German culture writes decimals with a comma; the posted body must still use
                // points.
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                HttpHelper.Location = new GeoLocation(48.5, 9.25);
                HighScore.Instance.AddScore("Florian", 12);
                var request = listener.GetContextAsync();
                // AddScore sends its post to the listener, which must get it within 5 s.
                Assert.True(request.Wait(5000));
                var posted = request.Result;
                Assert.Contains("&lat=48.5&lon=9.25", new StreamReader(posted.Request.InputStream).ReadToEnd());
                posted.Response.Close();
            }
            finally
            {
                // Culture, location and listener are restored even when an assertion fails, as
                // later tests share them.
                Thread.CurrentThread.CurrentCulture = culture;
                HttpHelper.Location = new GeoLocation();
                listener.Stop();
            }

            var start = new ProcessStartInfo("dotnet", "ScoreServer.dll " + Game.ScorePort)
            {
                WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true,
            };
            using (var server = Process.Start(start))
            {
                try
                {
                    // The server's first output line says it listens, so the posts below reach it.
                    Assert.Contains("listening", server.StandardOutput.ReadLine());
                    const string name = "Zoë | Löschzug 7";
                    HighScore.Instance.AddScore(name, 4321);
                    // Polls the raw online list for up to 5 s until the new score appears in it.
                    Assert.True(SpinWait.SpinUntil(() => HttpHelper.GetOnlineScoreListRaw().Contains("|4321|"), 5000));

                    game.Choose("HighScore");
                    Assert.True(RunUntilLoaded(game, () => Shows<CCLabelTtf>(game, "Online data loaded."), 10));
                    // The name with '|' and non-ASCII letters comes back whole in a score line.
                    Assert.True(Shows<ScoreLine>(game, name));
                    Assert.True(RunUntilLoaded(game, () => Shows<CCLabelTtf>(game, "World best fire killer!"), 10)); // the loader thread schedules the switch
                    Assert.True(Shows<ScoreLine>(game, name));
                    game.Choose();
                    Assert.True(game.RunUntil(() => InMenu(game), 1));
                }
                finally
                {
                    // The server is killed and awaited whatever the outcome, so the port is free
                    // again.
                    server.Kill();
                    server.WaitForExit();
                }
            }
        }

        [Fact]
        public void PauseStopsTimeAndSoundsAndResumeGoesOn()
        {
            var game = Game.StartLevel();
            var music = game.Level.BackgroundMusic;
            Assert.True(music.IsPlaying);

            game.Main.Pause();
            // Pausing the activity pauses the application and the background music.
            Assert.True(game.View.Application.Paused);
            Assert.True(CCSimpleAudioEngine.SharedEngine.BackgroundMusicPaused);
            Assert.False(music.IsPlaying);
            var duration = game.Level.LevelDuration;
            game.Run(3);
            // Three seconds of frames while paused leave the level's duration unchanged.
            Assert.Equal(duration, game.Level.LevelDuration);

            game.Main.Resume();
            Assert.False(game.View.Application.Paused);
            Assert.False(CCSimpleAudioEngine.SharedEngine.BackgroundMusicPaused);
            Assert.True(music.IsPlaying);
            game.Run(3);
            // After resuming, the same three seconds make it grow.
            Assert.True(game.Level.LevelDuration > duration);
        }

        [Fact]
        public void ExitEndsTheProgramAndTheLocalListOutlivesARestart()
        {
            var game = new Game();
            HighScore.Instance.AddScore("Feuerwache Nord", 777);
            // Saved to the shared data folder, where the new process reads it.
            HighScore.Instance.SaveLocalList();
            // The hole points come from this process's menu layout and are sent as taps to the new
            // one.
            CCPoint highScore = MenuHole(game, "HighScore"), exit = MenuHole(game, "ExitGame");
            game.Choose("HighScore");
            Assert.True(game.RunUntil(() => game.Nodes<CCBrandloch>().Any(), 3));
            // The high-score screen has a single burning hole, the way back to the menu.
            var back = game.Nodes<CCBrandloch>().Single().BoundingBoxTransformedToWorld.Center;

            var start = new ProcessStartInfo("dotnet", "Play.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true,
            };
            // The child process uses the same data folder, so it starts with the saved list.
            start.Environment["FIREFIRE_DATA"] = Game.DataFolder;
            using (var play = Process.Start(start))
            {
                var output = new StringBuilder();
                // Output lines arrive on another thread, so the buffer is locked when written and
                // read.
                play.OutputDataReceived += (sender, line) => { lock (output) output.AppendLine(line.Data); };
                play.BeginOutputReadLine();
                // The invariant culture keeps decimal points in the coordinates whatever the
                // test's culture.
                string Tap(CCPoint p) => FormattableString.Invariant($"tap {p.X} {p.Y}");
                foreach (var command in new[] { "wait 1", Tap(highScore), "wait 3", "screen", Tap(back), "wait 1", Tap(exit) })
                    play.StandardInput.WriteLine(command);
                play.StandardInput.Flush();
                // At most 30 s for Play to end after the exit tap; otherwise it is killed and the
                // test fails.
                bool ended = play.WaitForExit(30000);
                if (!ended)
                    play.Kill();
                Assert.True(ended, "Play did not end after the tap on ExitGame");
                Assert.Equal(0, play.ExitCode);
                // Waiting without a timeout also waits until the redirected output has been read
                // to its end.
                play.WaitForExit();
                lock (output)
                    Assert.Contains("\"Feuerwache Nord\"", output.ToString());
            }
        }
    }
}
