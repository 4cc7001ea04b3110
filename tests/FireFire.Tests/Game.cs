using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using CocosSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FireFire.Tests
{
    // Starts FireFire through MainActivity and the stand-ins, as examples/Play does, and runs it in virtual time.
    public sealed class Game
    {
        public const float Frame = 1 / 60f;
        /// <summary>
        /// One folder per test process, so saved settings are not shared between processes running
        /// at once.
        /// </summary>
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "firefire-tests-" + Environment.ProcessId);
        public readonly Activity Main;
        public readonly CCGameView View;

        // The score server's loopback port: HttpHelper reads its URL once, so it is set before any test runs the game;
        // the port stays closed until a test starts stubs/ScoreServer on it.
        public static readonly int ScorePort;

        static Game()
        {
            // Emptied once per run, so the first game starts with no saved settings.
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
            Environment.SetEnvironmentVariable("FIREFIRE_DATA", DataFolder);
            // Port 0 lets the system pick a free loopback port; it is released at once so the
            // score server can bind it later.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            ScorePort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("FIREFIRE_SCORE_URL", "http://127.0.0.1:" + ScorePort + "/OnlineHighScore.php");
        }

        public Game()
        {
            Main = Activity.Launch(typeof(MainActivity));
            View = (CCGameView)Main.ContentView;
            // About six frames, so the first scene is running before a test looks at it.
            Run(0.1f);
        }

        public CCScene Scene { get { return View.Application.MainWindow.DefaultDirector.RunningScene; } }

        public string Screen { get { return FireFire.Play.Screen.Describe(Activity.Top, View); } }

        public MissionBase Level { get { return LM.I.Level; } }

        public void Run(float seconds)
        {
            // Ticks whole frames while t < seconds, so the time is rounded up to whole frames;
            // float sums can add one frame.
            for (float t = 0; t < seconds; t += Frame)
                View.Tick(Frame);
        }

        public bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (float t = 0; t < maxSeconds; t += Frame)
            {
                // Checked before every tick and once more after the last one, so a condition that
                // is already met costs no frame.
                if (condition())
                    return true;
                View.Tick(Frame);
            }
            return condition();
        }

        public void Tap(CCPoint at)
        {
            View.TouchBegan(at.X, at.Y);
            // A frame between down and up, so the began and ended touches are handled in separate
            // ticks.
            View.Tick(Frame);
            View.TouchEnded(at.X, at.Y);
            View.Tick(Frame);
        }

        // Arranges a dynamic body (once it exists, and active): at a world point (pixels), with a speed in m/s.
        public void Place(CCPhysicsSprite sprite, CCPoint at, float vx, float vy)
        {
            Assert.True(RunUntil(() => sprite.Body != null, 1));
            var body = sprite.Body;
            body.SetActive(true);
            // Box2D works in metres: pixels are divided by PTM_RATIO.
            body.SetTransform(new Box2D.Common.b2Vec2(at.X / Phys.PTM_RATIO, at.Y / Phys.PTM_RATIO), body.Angle);
            // The impulse is mass times the velocity change, so the body ends at exactly (vx, vy):
            // with mass 2 and vy -1, a wanted -5 takes an impulse of -8.
            body.ApplyLinearImpulse(new Box2D.Common.b2Vec2((vx - body.LinearVelocity.x) * body.Mass, (vy - body.LinearVelocity.y) * body.Mass), body.WorldCenter);
        }

        public IEnumerable<T> Nodes<T>() where T : CCNode
        {
            // Depth first from the running scene; children come out in reverse order.
            var open = new Stack<CCNode>();
            open.Push(Scene);
            while (open.Count > 0)
            {
                var node = open.Pop();
                if (node is T found)
                    yield return found;
                foreach (var child in node.Children)
                    open.Push(child);
            }
        }

        // Puts out the burning hole below the label with the given frame (menu, high-score and level screens).
        public void Choose(string label = null)
        {
            Assert.True(RunUntil(() => Nodes<CCBrandloch>().Any(), 5));
            var holes = Nodes<CCBrandloch>().ToList();
            // With no label, the first hole found is used; otherwise, the hole whose Y is nearest
            // the label sprite's Y.
            var hole = label == null ? holes[0] : holes.OrderBy(h => Math.Abs(h.Position.Y - LabelY(label))).First();
            Tap(hole.BoundingBoxTransformedToWorld.Center);
        }

        float LabelY(string label)
        {
            // The label is the sprite drawn from label + ".png"; First throws if no such sprite is
            // on screen.
            return Nodes<CCSprite>().First(s => s.SpriteFrame != null && s.SpriteFrame.TextureFilename == label + ".png").Position.Y;
        }

        // A new game from the menu, run until the hero and the ramp are in the level.
        public static Game StartLevel()
        {
            var game = new Game();
            game.Choose("StartGame");
            Assert.True(game.RunUntil(() => game.Level != null && game.Level.Rampe != null && game.Level.Protagonisten.Count > 0, 10));
            return game;
        }
    }
}
