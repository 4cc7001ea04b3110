/*
 * Builds the main-menu scene. AddedToScene lays the background, collects the actions in
 * top-to-bottom order and calls AddMenuButton once per action, with a y spread over the screen.
 * Each button is a CCBrandloch with a label sprite named after its action. The hole's Geloesht
 * event runs Ausfuehren, which replaces the scene or closes the app.
 */
using System.Collections.Generic;
using CocosSharp;

namespace FireFire.UI
{
    /// <summary>
    /// Das Hauptmenue: ein brennendes Loch je Menuepunkt, darueber seine Beschriftung.
    /// Wer ein Loch loescht, loest dessen Menuepunkt aus. Hilfe hat keinen Bildschirm.
    /// </summary>
    public class MainMenuLayer : StageLayerBase
    {
        public static CCScene GetScene(CCWindow mainWindow)
        {
            var scene = new CCScene(mainWindow);
            scene.AddChild(new MainMenuLayer());
            return scene;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            var bounds = VisibleBoundsWorldspace;
            AddChild(new CCSprite("UiElements/BgMainMenu") { Position = bounds.Center, ContentSize = bounds.Size });

            var aktionen = new List<MenuAction> { MenuAction.StartGame, MenuAction.HighScore };
            if (!GameController.IsFullVersion)
                aktionen.Add(MenuAction.Upgrade);
            aktionen.Add(MenuAction.ExitGame);

            // The height left after 580*ReferenzScale is split into Count-1 equal gaps; Count is 3
            // or 4, so the divisor is never zero. Example: height 1920, scale 1 and four actions
            // give (1920-580)/3 ≈ 446.7.
            float abstand = (bounds.Size.Height - 580 * ReferenzScale) / (aktionen.Count - 1);
            for (int i = 0; i < aktionen.Count; i++)
            {
                // i counts from the top: with that gap StartGame sits at 160+3*446.7 ≈ 1500, while
                // ExitGame always lands at 160*ReferenzScale.
                AddMenuButton(aktionen[i], 160 * ReferenzScale + (aktionen.Count - 1 - i) * abstand);
            }
        }

        void AddMenuButton(MenuAction aktion, float y)
        {
            var loch = new CCBrandloch();
            loch.Position = new CCPoint(VisibleBoundsWorldspace.Center.X, y);
            // Each call captures its own aktion, so a hole triggers only its own menu point.
            loch.Geloesht += (dasloch) => Ausfuehren(aktion);

            var spr = new CCSprite(UiAssets.GetUiSpriteFrame(aktion.ToString()));
            spr.AnchorPoint = CCPoint.AnchorMiddleBottom;
            spr.Position = new CCPoint(loch.Position.X, loch.Position.Y + loch.ContentSize.Height + 60 * ReferenzScale);
            spr.Scale = ReferenzScale * 1.5f;
            AddChild(spr, 2);

            AddChild(loch, 1);
            loch.StartBurn();
        }

        void Ausfuehren(MenuAction aktion)
        {
            switch (aktion)
            {
                case MenuAction.StartGame:
                    // The reset runs before StageLayer.GetScene builds the new stage.
                    LM.I.Reset();
                    Director.ReplaceScene(StageLayer.GetScene(Window));
                    break;
                case MenuAction.HighScore:
                    Director.ReplaceScene(HighScoreLayer.GetScene(Window, this));
                    break;
                case MenuAction.Upgrade:
                    Director.ReplaceScene(WerbeLayer.GetScene(Window));
                    break;
                case MenuAction.ExitGame:
                    GameController.CloseApp();
                    break;
            }
        }
    }
}
