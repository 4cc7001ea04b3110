/*
 * Shows a burn-hole sprite that works as a button. StartBurn sets brennt and starts a particle
 * flame centred on the hole. The flame is created on the first call and only restarted on later
 * calls. A touch on the hole while it burns stops the flame, plays a sound and raises Geloesht.
 * Any other touch is left for other listeners.
 */
using System;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Ein brennendes Loch als Knopf: StartBurn() zuendet es an, ein Tippen darauf loescht es und meldet Geloesht.
    /// </summary>
    public class CCBrandloch : CCSprite
    {
        public event Action<CCBrandloch> Geloesht;

        private CCParticleFire feuer;
        private bool brennt;

        public CCBrandloch() : base(GameAssets.GetItem("Brandloch"))
        {
            BlendFunc = CCBlendFunc.NonPremultiplied;
            var touchListener = new CCEventListenerTouchOneByOne();
            touchListener.OnTouchBegan = TouchStarted;
            AddEventListener(touchListener, this);
        }

        public void StartBurn()
        {
            if (feuer == null)
            {
                feuer = new CCParticleFire(new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2));
                feuer.StartSize = ContentSize.Width * 0.4f;
                AddChild(feuer, 1);
            }
            feuer.ResetSystem();
            brennt = true;
        }

        private bool TouchStarted(CCTouch touch, CCEvent ccevent)
        {
            // Returning false leaves the touch for other listeners; true below claims it.
            if (!brennt || !BoundingBoxTransformedToWorld.ContainsPoint(touch.Location))
                return false;

            brennt = false;
            feuer.StopSystem();
            GameSound.PlayBing();
            if (Geloesht != null)
                Geloesht(this);
            return true;
        }
    }
}
