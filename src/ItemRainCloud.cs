/*
 * An action item worth 260 points; its action starts rain in the current level layer by installing
 * a fresh WetterManager and calling StartRaining(120). A new manager is created when none exists
 * or when the existing one has not started a Gewitter; otherwise DoAction leaves the weather
 * alone.
 */
using Box2D.Dynamics;
using Box2D.Collision.Shapes;
using Box2D.Common;
using CocosSharp;

namespace FireFire
{
    public class ItemRainCloud : ItemAction
    {
        private static bool IsRaining { get; set; }

        #region Ctor

        public ItemRainCloud()
            : base(GameAssets.GetItem("ItemRegen"))
        {
            this.Punkte = 260;
        }

        #endregion

        #region Methods

        public override void DoAction()
        {
            if (LM.I.Level.Layer.Wetter == null)
            {
                LM.I.Level.Layer.Wetter = new WetterManager();
                LM.I.Level.Layer.Wetter.StartRaining(120);
            }
            else if (!LM.I.Level.Layer.Wetter.IsGewitterStarted)
            {
                LM.I.Level.Layer.Wetter = new WetterManager();
                LM.I.Level.Layer.Wetter.StartRaining(120);
            }
        }
        #endregion


    }
}
