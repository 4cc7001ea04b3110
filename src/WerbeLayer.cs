/*
 * Shows an advertising screen that offers an upgrade. GetScene builds a scene holding the layer
 * and returns it wrapped in a two-second fade. When the layer enters the scene, it draws a
 * stretched background, a randomly chosen ad image and two burn-hole buttons labelled Upgrade and
 * MaybeLater. The buttons appear after 2 and 4 seconds. When a hole's Geloesht event fires, the
 * layer returns to the main menu, and the upgrade hole first opens the app store.
 */
using CocosSharp;
using System;

namespace FireFire
{
    public class WerbeLayer : StageLayerBase
    {

        public static CCScene GetScene(CCWindow mainWindow)
        {
            CCScene myScene = new CCScene(mainWindow);
            CCTransitionFade transition = new CCTransitionFade(2.0f,myScene);
            WerbeLayer layer = new WerbeLayer();
            myScene.AddChild(layer);
            // The transition is itself a scene; running it fades into myScene.
            return transition;
        }


        public WerbeLayer() : base()
        {
            Opacity = 255;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            float h = VisibleBoundsWorldspace.Size.Height;

            var sprBack = new CCSprite("UiElements/BgMainMenu");
            sprBack.Position = VisibleBoundsWorldspace.Center;
            sprBack.ContentSize = VisibleBoundsWorldspace.Size;
            AddChild(sprBack);

            int werbungNr = CCRandom.GetRandomInt(1, 2);
            var spr = new CCSprite($"UiElements/Werbung{werbungNr}");
            spr.AnchorPoint = CCPoint.AnchorUpperLeft;
            // Anchored at its upper-left corner at height h, so the ad hangs from the top-left of
            // the visible area.
            spr.Position = new CCPoint(0, h);
            spr.Scale = ReferenzScale * 1.5f;
            AddChild(spr,2);

            AddUpgradeButton();
            AddBackButton();
        }


        void AddUpgradeButton()
        {
            var loch = new CCBrandloch();
            Action<CCBrandloch> zurueck = (dasloch) =>
            {
                GameController.OpenAppStoreForFullVersion();
                GoToHauptmenu();
            };
            // Placed 260 scaled units in from the right edge and 160 up; the back button mirrors
            // it from the left edge.
            loch.Position = new CCPoint(VisibleBoundsWorldspace.Size.Width - 260 * ReferenzScale, 160 * ReferenzScale);
            loch.Geloesht += zurueck;
            loch.Visible = true;

            var spr = new CCSprite(UI.UiAssets.GetUiSpriteFrame("Upgrade"));
            spr.AnchorPoint = CCPoint.AnchorMiddleBottom;
            // The label sits 60 scaled units above the top of the hole.
            spr.Position = new CCPoint(loch.Position.X, loch.Position.Y + loch.ContentSize.Height + 60 * ReferenzScale);
            spr.Scale = ReferenzScale * 1.5f;
            AddChild(spr, 2);

            // The hole is added only after 2 seconds, so it cannot be triggered before it appears;
            // the back hole follows at 4 seconds.
            ScheduleOnce( (t) => { AddChild(loch); loch.StartBurn(); }, 2 );
        }


        void AddBackButton()
        {
            var loch = new CCBrandloch();
            Action<CCBrandloch> zurueck = (dasloch) =>
            {
                GoToHauptmenu();
            };
            loch.Position = new CCPoint(0 + 260 * ReferenzScale, 160 * ReferenzScale);
            loch.Geloesht += zurueck;
            loch.Visible = true;

            var spr = new CCSprite(UI.UiAssets.GetUiSpriteFrame("MaybeLater"));
            spr.AnchorPoint = CCPoint.AnchorMiddleBottom;
            spr.Position = new CCPoint(loch.Position.X, loch.Position.Y + loch.ContentSize.Height + 60 * ReferenzScale);
            spr.Scale = ReferenzScale * 1.5f;
            AddChild(spr, 2);

            ScheduleOnce((t) => { AddChild(loch); loch.StartBurn(); }, 4);
        }


        void GoToHauptmenu()
        {
            CCScene neueScene = UI.MainMenuLayer.GetScene(Window);
            // ReplaceScene swaps straight to the main menu without a transition.
            Director.ReplaceScene(neueScene);
        }
    }

}
