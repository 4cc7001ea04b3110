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
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "firefire-tests-" + Environment.ProcessId);
        public readonly Activity Main;
        public readonly CCGameView View;

        static Game()
        {
            Environment.SetEnvironmentVariable("FIREFIRE_DATA", DataFolder);
        }

        public Game()
        {
            Main = Activity.Launch(typeof(MainActivity));
            View = (CCGameView)Main.ContentView;
            Run(0.1f);
        }

        public CCScene Scene { get { return View.Application.MainWindow.DefaultDirector.RunningScene; } }

        public string Screen { get { return FireFire.Play.Screen.Describe(Activity.Top, View); } }

        public MissionBase Level { get { return LM.I.Level; } }

        public void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += Frame)
                View.Tick(Frame);
        }

        public bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (float t = 0; t < maxSeconds; t += Frame)
            {
                if (condition())
                    return true;
                View.Tick(Frame);
            }
            return condition();
        }

        public void Tap(CCPoint at)
        {
            View.TouchBegan(at.X, at.Y);
            View.Tick(Frame);
            View.TouchEnded(at.X, at.Y);
            View.Tick(Frame);
        }

        public IEnumerable<T> Nodes<T>() where T : CCNode
        {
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
            var hole = label == null ? holes[0] : holes.OrderBy(h => Math.Abs(h.Position.Y - LabelY(label))).First();
            Tap(hole.BoundingBoxTransformedToWorld.Center);
        }

        float LabelY(string label)
        {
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
