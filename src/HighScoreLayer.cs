/*
 * Shows the high-score screen. A ScoresSprite first shows the local scores while a label blinks;
 * two seconds later the online lists load on a worker task. When loading ends, the label shows the
 * result and, if online scores exist, four online lists are added and the sprite rotates through
 * all five every six seconds. A burning hole also appears after two seconds. Putting it out clears
 * current-player marks and the online list, then switches to the main menu or, outside the full
 * version, possibly the ad scene.
 */
using System.Threading.Tasks;
using CocosSharp;
using FireFire.UI;
using System.Collections.Generic;

namespace FireFire
{
    public class HighScoreLayer : StageLayerBase
    {
        private CCLayer parent;
        /// <summary>
        /// Display order: index 0 is the local list and indexes 1 to 4 are the online lists, added
        /// once loading succeeds.
        /// </summary>
        private readonly List<Tupel> scores = new List<Tupel>(5);
        private ScoresSprite scoreSprite;
        private CCLabelTtf label;
        private readonly int punkte;
        private readonly int levelCount;
        /// <summary>
        /// Index into scores of the next list SwitschOnlineListType will show.
        /// </summary>
        private int selector;

        public static CCScene GetScene(CCWindow mainWindow, CCLayer parent, int levelCount = 0, int punkte = 0)
        {
            var scene = new CCScene(mainWindow);
            var layer = new HighScoreLayer(parent, levelCount, punkte);
            scene.AddChild(layer);
            return scene;
        }

        public HighScoreLayer(CCLayer parent, int levelCount = 0, int punkte = 0) 
        {
            this.parent = parent;
            this.punkte = punkte;
            this.levelCount = levelCount;

            var bildBreite = this.VisibleBoundsWorldspace.Size.Width;
            var bildHöhe = this.VisibleBoundsWorldspace.Size.Height;
            // Fits the 1200×1800 reference layout into the parent's visible area.
            float scale = this.MyReferenzScale;

            this.Color = CCColor3B.DarkGray;
            this.Opacity = 255;

            var bgSprite = new CCSprite("UiElements/BgMainMenu")
            {
                Position = parent.VisibleBoundsWorldspace.Center,
                ContentSize = parent.VisibleBoundsWorldspace.Size
            };
            this.AddChild(bgSprite);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            var bildBreite = this.VisibleBoundsWorldspace.Size.Width;
            var bildHöhe = this.VisibleBoundsWorldspace.Size.Height;
            var scale = ReferenzScale;

            scoreSprite = new ScoresSprite()
            {
                Position = new CCPoint(0f, bildHöhe - 20 * scale),
                Scale = scale * 0.95f
            };

            // The local list is shown at once and stored first, so the online lists always come
            // after it.
            var daten = new Tupel("Your personal Fire!-Fire! records", HighScore.Instance.LocalScores);
            scoreSprite.UpdateList(daten);
            scores.Add(daten);

            this.AddChild(scoreSprite, 3);
            // Starts hidden because the 0.6 s blink toggle makes it visible on the first tick. It
            // sits below the score rows, whose total height ScoresSprite reports in Y_Offset.
            label = new CCLabelTtf("Loading online data...", "berlin-sans", 18)
            {
                Position = new CCPoint(60f * scale, bildHöhe - (scoreSprite.Y_Offset + 60) * scale),
                Color = new CCColor3B(96, 32, 0),
                HorizontalAlignment = CCTextAlignment.Center,
                VerticalAlignment = CCVerticalTextAlignment.Top,
                AnchorPoint = CCPoint.AnchorUpperLeft,
                Scale = 1.2f,
                Visible = false
            };

            this.AddChild(label, 2);
            Schedule(ShowBlinkingLoadLabel, 0.6f);
            // The load starts two seconds after the layer joins the scene, not in the constructor,
            // so the screen is drawn first.
            ScheduleOnce(t => LoadOnlineListAsync(), 2);

            AddBrandLoch();
        }

        void CreateGradientBackground()
        {
            var layerGradient = new CCLayerGradient();
            layerGradient.Position = CCPoint.AnchorLowerLeft;
            layerGradient.AnchorPoint = CCPoint.AnchorLowerLeft;
            layerGradient.ScaleX = 1.6f;
            layerGradient.ScaleY = 1.4f;
            layerGradient.StartColor = new CCColor3B(10, 152, 255);
            layerGradient.EndColor = new CCColor3B(238, 249, 255);
            this.AddChild(layerGradient, 0);
            this.Color = layerGradient.StartColor;
        }

        void WatchForOnlineScoreTable()
        {
            // The count check stops the four online lists from being added a second time once they
            // are present.
            if (!HighScore.Instance.HasOnlineScores || scores.Count >= 5)
                return;

            var weltBestenliste = new Tupel("World best fire killer!", HighScore.Instance.OnlineScores(HighScoreType.WorldBest));
            var wochenBestenliste = new Tupel("Most fire killer last week", HighScore.Instance.OnlineScores(HighScoreType.LastWeek));
			var lastDayBestenliste = new Tupel("Best fire killer today", HighScore.Instance.OnlineScores(HighScoreType.LastDay));
			var lastHourList = new Tupel("Killing fire right now", HighScore.Instance.OnlineScores(HighScoreType.LastHour));

            scores.Add(weltBestenliste);
            scores.Add(wochenBestenliste);
			scores.Add(lastDayBestenliste);
			scores.Add(lastHourList);

            // Starts at 1 so the first switch shows the world list rather than showing the local
            // list again.
            selector = 1;
            Schedule(SwitschOnlineListType, 6);
        }

        async void LoadOnlineListAsync()
        {
            // HighScore.Instance.LoadOnlineList runs on a pool thread through Load; the code below
            // runs only after it finishes.
            await Load();

            // Both branches stop the blinking and force the label visible, so it stays readable
            // whatever state the last toggle left.
            if (!HighScore.Instance.HasOnlineScores)
            {
                Unschedule(ShowBlinkingLoadLabel);
                label.Visible = true;
                label.Text = "Couldn't load online data!";
            }
            else
            {
                Unschedule(ShowBlinkingLoadLabel);
                label.Visible = true;
                label.Text = "Online data loaded.";
            }
            
			WatchForOnlineScoreTable();
        }

        Task Load()
        {
            var loadAction = new System.Action(HighScore.Instance.LoadOnlineList);
			return Task.Run(loadAction);
        }

        /// <summary>
        /// Cycles through the lists. With five entries, selector runs 1→2→3→4→0→1. Index 0 shows
        /// the local list again, and the wrap to 0 is the only step that leaves the label alone.
        /// </summary>
        void SwitschOnlineListType(float dt)
        {
            scoreSprite.UpdateList(scores[selector]);
            selector = (selector+1) % scores.Count; 
            
            // The first switch moves selector from 1 to 2, so the status label is hidden from then
            // on.
            if (selector > 0)
            {
                label.Visible = false;
            }
        }

        void AddBrandLoch()
        {
            var loch = new CCBrandloch()
            {
                Position = new CCPoint(this.VisibleBoundsWorldspace.Center.X, 160f * ReferenzScale),
            };

            loch.Geloesht += FeuerGeloesht;
            loch.Visible = true;
            // The hole is added and starts burning two seconds later, at the same time the online
            // load begins.
            ScheduleOnce(t => { this.AddChild(loch); loch.StartBurn(); }, 2);
        }

        void FeuerGeloesht(CCBrandloch feuerloch)
        {
            // Unsubscribing first makes this handler run only once for this hole.
            feuerloch.Geloesht -= FeuerGeloesht;

            // Clears the current-player flag so the last game's scores are no longer drawn in red
            // on later screens.
            foreach (var hs in HighScore.Instance.LocalScores)
            {
                hs.IsCurrent = false;
            }
            HighScore.Instance.ClearOnlineList();

            if (!GameController.IsFullVersion)
            {
                // The ad scene is chosen when the random value is 1, or after more than four
                // levels, or over 10000 points. For example, levelCount 5 always leads to the ad
                // scene whatever the random value.
                var rnd = CCRandom.GetRandomInt(0, 2);

                if (rnd == 1 || levelCount > 4 || punkte > 10000)
                {
                    Director.ReplaceScene(WerbeLayer.GetScene(this.Window));
                    return;
                }
            }

            Director.ReplaceScene(MainMenuLayer.GetScene(this.Window));
        }

        float MyReferenzScale
        {
            get
            {
                var bildBreite = parent.VisibleBoundsWorldspace.Size.Width;
                var bildHöhe = parent.VisibleBoundsWorldspace.Size.Height;

                // Scales by height first, then by width if the reference width would overflow. For
                // example, a 1080×1920 parent gives 1920/1800 ≈ 1.067; 1200 × 1.067 = 1280 > 1080,
                // so the scale becomes 1080/1200 = 0.9.
                float myScale = bildHöhe/1800f;
                if (1200*myScale > bildBreite)
                {
                    myScale = bildBreite/1200f;
                }

                return myScale;
            }
        }

        void ShowBlinkingLoadLabel(float dt)
        {
            label.Visible = !label.Visible;
        }
    }

    /// <summary>
    /// Pairs a headline with the scores shown under it in one ScoresSprite page.
    /// </summary>
    public class Tupel
    {
        public readonly IEnumerable<HighScoreObject> List;
        public readonly string HeadLine;

        public Tupel(string headline, IEnumerable<HighScoreObject> list)
        {
            HeadLine = headline;
            List = list;
        }
    }
}
