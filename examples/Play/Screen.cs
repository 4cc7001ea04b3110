/*
 * Turns the running CocosSharp scene, and optionally an Android activity, into text with one line
 * per item. The public Describe walks the scene through Visit, which skips a hidden node together
 * with its whole subtree. Visit lists children with negative ZOrder before their parent and all
 * other children after it. The private Describe decides whether a node gets a line and what that
 * line shows. Views supplies the activity's views in layout order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using CocosSharp;

namespace FireFire.Play
{
    // What the screen shows, one line per visible node of the game's own classes, per sprite frame, per
    // label and per particle system, in draw order; then the views of an Android activity on top of the game.
    public static class Screen
    {
        public static string Describe(Activity top, CCGameView view)
        {
            var text = new StringBuilder();
            var scene = view.Application.MainWindow.DefaultDirector.RunningScene;
            if (scene != null)
                Visit(scene, text);
            if (top != null && !(top is MainActivity))
            {
                foreach (var v in Views<View>(top))
                {
                    // Example: a checked box labelled Sound gives android CheckBox "[x] Sound"; a
                    // view that is not a TextView gets only its type name.
                    var shown = v is CheckBox box ? (box.Checked ? "[x] " : "[ ] ") + box.Text : (v as TextView)?.Text;
                    text.AppendLine("android " + v.GetType().Name + (shown == null ? "" : " \"" + shown + "\""));
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Walks depth-first in pre-order over an explicit stack; children are pushed in reverse so
        /// the first child pops first. A null activity or content view yields nothing.
        /// </summary>
        public static IEnumerable<T> Views<T>(Activity activity) where T : View
        {
            var open = new Stack<View>();
            if (activity?.ContentView != null)
                open.Push(activity.ContentView);
            while (open.Count > 0)
            {
                var v = open.Pop();
                if (v is T t)
                    yield return t;
                if (v is ViewGroup group)
                    foreach (var child in group.Children.Reverse())
                        open.Push(child);
            }
        }

        static void Visit(CCNode node, StringBuilder text)
        {
            if (!node.Visible)
                return;
            var children = node.Children.ToList();
            foreach (var child in children.Where(c => c.ZOrder < 0))
                Visit(child, text);
            Describe(node, text);
            foreach (var child in children.Where(c => c.ZOrder >= 0))
                Visit(child, text);
        }

        /// <summary>
        /// A particle system counts as emitting only while it is active with a positive
        /// EmissionRate; nodes of library types without a sprite frame get no line.
        /// </summary>
        static void Describe(CCNode node, StringBuilder text)
        {
            string shown;
            if (node is CCLabelTtf label)
                shown = "\"" + label.Text + "\"";
            else if (node is CCParticleSystem particles)
                shown = particles.IsActive && particles.EmissionRate > 0 ? "emitting" : "stopped";
            else if (node.GetType().Assembly == typeof(MainActivity).Assembly || (node as CCSprite)?.SpriteFrame != null)
                shown = (node as CCSprite)?.SpriteFrame?.TextureFilename ?? "";
            else
                return;
            // The {1:0} format rounds the bounding-box centre, so 119.6, 340.2 gives (120,340);
            // TrimEnd drops the trailing space when shown is empty.
            var at = node.BoundingBoxTransformedToWorld.Center;
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0},{2:0}) {3}", node.GetType().Name, at.X, at.Y, shown).TrimEnd());
        }
    }
}
