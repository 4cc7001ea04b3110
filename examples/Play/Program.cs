// The start of FireFire on this machine: does the Android device's part and no more.
// It creates MainActivity through the Android stand-in, ticks the engine's frames in real time,
// turns typed commands into touches and lifecycle events, and prints what the screen shows.
using System;
using System.Collections.Concurrent;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using CocosSharp;

namespace FireFire.Play
{
    /// <summary>
    /// Runs the game loop on the main thread while a background thread feeds console lines into a
    /// queue, so waiting for input never stops the frames.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One engine tick covers 1/60 s, about 0.0167 s; RunFrames advances in whole steps of this
        /// size.
        /// </summary>
        const float Frame = 1 / 60f;
        /// <summary>
        /// lastTick counts the seconds already ticked on this clock, so RunFrames can tell how many
        /// frames real time still owes.
        /// </summary>
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastTick;
        static CCGameView view;

        public static void Main()
        {
            var main = Activity.Launch(typeof(MainActivity));
            // Kept in a static field because Run and RunFrames both drive this view.
            view = (CCGameView)main.ContentView;
            var lines = new BlockingCollection<string>();
            // The reader is a background thread, so it does not keep the process alive; at end of
            // input CompleteAdding lets the main loop stop once the queue is empty.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!lines.IsCompleted)
            {
                // Waits at most 1 ms for a command, then ticks whatever frames are due, so frames
                // keep running with or without input.
                if (lines.TryTake(out var command, 1))
                    Run(command.Trim(), main);
                RunFrames(0);
            }
        }

        static void Run(string command, Activity main)
        {
            var parts = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return;
            // Arguments that do not parse become 0, and four zeros are appended so n[0] to n[3]
            // always exist; "tap 100" gives n = 100, 0, 0, 0, 0.
            var n = parts.Skip(1).Select(p => float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0).Concat(new float[4]).ToArray();
            switch (parts[0])
            {
                case "wait": RunFrames(n[0]); break;
                case "tap": view.TouchBegan(n[0], n[1]); RunFrames(Frame); view.TouchEnded(n[0], n[1]); break;
                case "drag":
                    view.TouchBegan(n[0], n[1]);
                    // Ten equal steps, one frame apart; "drag 0 0 100 50" moves to (30, 15) at
                    // step 3 and ends on (100, 50).
                    for (int i = 1; i <= 10; i++)
                    {
                        RunFrames(Frame);
                        view.TouchMoved(n[0] + (n[2] - n[0]) * i / 10, n[1] + (n[3] - n[1]) * i / 10);
                    }
                    view.TouchEnded(n[2], n[3]);
                    break;
                case "screen": Console.Write(Screen.Describe(Activity.Top, view)); break;
                case "type":
                    foreach (var edit in Screen.Views<EditText>(Activity.Top).Take(1))
                        edit.Text = command.Substring(4).Trim();
                    break;
                // Skips CheckBox because it derives from Button; does nothing if no other button
                // exists.
                case "click": Screen.Views<Button>(Activity.Top).FirstOrDefault(b => !(b is CheckBox))?.PerformClick(); break;
                case "pause": main.Pause(); break;
                case "resume": main.Resume(); break;
                case "quit": Environment.Exit(0); break;
                default: Console.WriteLine("unknown command: " + command); break;
            }
        }

        // Ticks the engine in real time for the given seconds (0: the frames that are due now).
        static void RunFrames(float seconds)
        {
            // The do-while runs at least once, so seconds = 0 still ticks the frames that are due.
            double end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                double now = clock.Elapsed.TotalSeconds;
                // After a long pause several ticks run back to back: 0.04 s since lastTick gives
                // two ticks and leaves about 0.0067 s for later.
                while (now - lastTick >= Frame)
                {
                    view.Tick(Frame);
                    lastTick += Frame;
                }
                // Sleeps only while time remains, so the loop does not spin at full speed.
                if (now < end)
                    Thread.Sleep(5);
            }
            while (clock.Elapsed.TotalSeconds < end);
        }
    }
}
