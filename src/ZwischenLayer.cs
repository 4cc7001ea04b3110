/*
 * Builds the between-levels scene. AddedToScene lays the background and writes three centered
 * labels from LM.I. After a two-second ScheduleOnce it adds a burning hole whose Geloesht event
 * replaces the scene with LM.I.Level.NextScene.
 */
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Zwischen zwei Levels: der erreichte Level, die Punkte und die Muenzen bisher; das geloeschte Brandloch
    /// fuehrt weiter zu LM.I.Level.NextScene.
    /// </summary>
    public class ZwischenLayer : StageLayerBase
    {
        public static CCScene GetScene(CCWindow mainWindow)
        {
            var scene = new CCScene(mainWindow);
            scene.AddChild(new ZwischenLayer());
            return scene;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            var bounds = VisibleBoundsWorldspace;
            AddChild(new CCSprite("UiElements/BgMainMenu") { Position = bounds.Center, ContentSize = bounds.Size });

            var statistik = LM.I.GlobalStatistics;
            string[] zeilen =
            {
                "Level " + LM.I.LevelCount,
                "Points: " + statistik.Points,
                "Coins: " + statistik.Coins,
            };
            for (int i = 0; i < zeilen.Length; i++)
            {
                // The first line is the 56-point red title and the rest are 28-point black. Rows
                // step down 100*ReferenzScale from 300*ReferenzScale below the top, e.g. 1620,
                // 1520, 1420 for height 1920 at scale 1.
                AddChild(new CCLabelTtf(zeilen[i], "berlin-sans", i == 0 ? 56 : 28)
                {
                    Position = new CCPoint(bounds.Center.X, bounds.Size.Height - (300 + i * 100) * ReferenzScale),
                    Color = i == 0 ? CCColor3B.Red : CCColor3B.Black,
                    HorizontalAlignment = CCTextAlignment.Center,
                    AnchorPoint = CCPoint.AnchorMiddle
                }, 2);
            }

            var loch = new CCBrandloch() { Position = new CCPoint(bounds.Center.X, 160 * ReferenzScale) };
            // NextScene is read when the hole fires, not when this screen is built.
            loch.Geloesht += (dasloch) => Director.ReplaceScene(LM.I.Level.NextScene);
            ScheduleOnce(t => { AddChild(loch); loch.StartBurn(); }, 2);
        }
    }
}
