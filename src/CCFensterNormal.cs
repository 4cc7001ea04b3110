/*
 * Builds the normal window type by loading its frames and the broken-debris frames once, then
 * passing them to the base window. When the base class's delayed Break callback calls
 * CreateBrokenWindow, eight debris sprites are placed around the window. Their positions come from
 * Position scaled by the apartment's Scale. Each piece is added to the level's movables and kept
 * in the inherited list, so Repair and Explode can send it away later.
 */
using System.Collections.Generic;
using System.Linq;
using CocosSharp;

namespace FireFire
{
    public class CCFensterNormal : CCFenster
    {
        private const string TYPNAME = "Normal";

        /// <summary>
        /// Static fields load once for the type, before the first instance exists; the
        /// constructor's framesNormal.First() throws if the list is empty.
        /// </summary>
        private static readonly List<CCSpriteFrame> framesNormal = GameAssets.GetWindows(TYPNAME);
        private static readonly List<CCSpriteFrame> framesSchrott = GameAssets.GetFrames("Broken");

        public CCFensterNormal()
            : base(framesNormal.First(), framesNormal, TYPNAME)
        {

        }

        protected override void CreateBrokenWindow(bool closed)
        {
            // Without an apartment or its body, no debris is created, but the caller still swaps
            // in the broken sprite frame.
            if (Wohnung != null && Wohnung.Body != null)
            {
                // Kinetische Schrott-Elemente außen vor dem zerstörten Fenster
                var scale = Wohnung.Scale;

                CCPoint[] points;

                // Closed windows spread their pieces about 78 units wide, open ones about 178; for
                // example, with scale 0.5 and Position.X 300, a closed window starts at x = 300 -
                // 25.5 = 274.5.
                if (closed)
                {
                    var x = Position.X - scale * 51;
                    var y = Position.Y + scale * 54;
                    points = new[] {
                        new CCPoint(x, y),
                        new CCPoint(x + 16 * scale, y + 1 * scale),
                        new CCPoint(x + 54 * scale, y + 1 * scale),
                        new CCPoint(x + 78 * scale, y + 2 * scale),

                        new CCPoint(x + 2f, y - 47 * scale),
                        new CCPoint(x + 20 * scale, y - 45 * scale),
                        new CCPoint(x + 54 * scale, y - 41 * scale),
                        new CCPoint(x + 62 * scale, y - 41 * scale),
                    };
                }
                else
                {
                    var x = Position.X - scale * 100;
                    var y = Position.Y + scale * 54;
                    points = new[] {
                        new CCPoint(x, y),
                        new CCPoint(x + 16 * scale, y + 1 * scale),
                        new CCPoint(x + 154 * scale, y + 1 * scale),
                        new CCPoint(x + 178 * scale, y + 2 * scale),

                        new CCPoint(x + 2f, y - 47 * scale),
                        new CCPoint(x + 20 * scale, y - 45 * scale),
                        new CCPoint(x + 154 * scale, y - 41 * scale),
                        new CCPoint(x + 162 * scale, y - 41 * scale),
                    };
                }

                // index picks the matching debris frame, so framesSchrott needs at least as many
                // frames as there are points (eight).
                var index = 0;
                foreach (var pos in points)
                {
                    // Erstellung einer Schrottfassung
                    var schrott = new CCFensterSchrott(framesSchrott[index]);
                    schrott.Scale = scale;
                    schrott.Position = pos;
                    LM.I.Level.Movables.Add(schrott, -1);

                    // Speicherung und preWork
                    schrottTeile.Add(schrott);

                    ++index;
                }


                // Only debris from an open window falls after 0.1 s; closed-window pieces hang
                // until Repair or Explode moves them.
                if (!closed)
                {
                    this.ScheduleOnce(FlyDownSchrottTeile, .1f);
                }
            }
        }
        /// <summary>
        /// Runs once through ScheduleOnce and lets every stored piece fall.
        /// </summary>
        private void FlyDownSchrottTeile(float t)
        {
            foreach (var ccFensterSchrott in schrottTeile)
            {
                ccFensterSchrott.FlyDown();   // Objekt soll einfach nach unten wegfliegen
            }
        }
    }
}
