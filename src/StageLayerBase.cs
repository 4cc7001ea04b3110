/*
 * Base colored layer that turns raw touch events into higher-level virtual callbacks: touch,
 * double touch, hold, move and end. A double touch is two touch starts within 300 ms, and a hold
 * fires one second after a touch start unless it is cancelled. It also runs a per-frame OnUpdate
 * hook, polls the back button on each Visit, and computes a static scale that fits a 1200×1800
 * design area into the visible bounds.
 */
using CocosSharp;
using System.Collections.Generic;
using System;

namespace FireFire
{
    public class StageLayerBase : CCLayerColor
    {
        public static float ReferenzScaleGlobal { get; private set; }
        /// <summary>
        /// Example: visible bounds of 1080×1920 give 1920/1800 ≈ 1.067, but 1200 × 1.067 = 1280 is
        /// wider than 1080, so the scale becomes 1080/1200 = 0.9. The first computed value is
        /// cached statically for all layers and is not recomputed later.
        /// </summary>
        public float ReferenzScale
        {
            get
            {
                if (ReferenzScaleGlobal !=0) return ReferenzScaleGlobal;
                float width = VisibleBoundsWorldspace.Size.Width;
                float height = VisibleBoundsWorldspace.Size.Height;
                float scale = height / 1800;
                if (1200 * scale > width)
                {
                    scale = width / 1200;
                }
                ReferenzScaleGlobal = scale;
                return scale;
            }
        }

        public static bool IsDebugMode = false;
        private DateTime lastTouchTime;
        private List<CCTouch> lastTouches = null;
        private int movementCount = 0;
        /// <summary>
        /// Static, so every layer shares one remembered button state for edge detection.
        /// </summary>
        private static bool backPressed;

        public StageLayerBase() 
        {
            // register for touches
            var touchListener = new CCEventListenerTouchAllAtOnce();
            touchListener.OnTouchesBegan = TouchesStarted;
            touchListener.OnTouchesMoved = TouchesMove;
            touchListener.OnTouchesEnded = TouchesEnded;
            AddEventListener(touchListener);

            // register for update cycle
            Schedule(ScheduleUpdated);
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnTouchedScreen(List<CCTouch> touches, CCEvent ccevent)
        {
        }

        protected virtual void OnDoubleTouchedScreen(List<CCTouch> touches, CCEvent ccevent)
        {
        }

        protected virtual void OnTouchHold(List<CCTouch> touches, TimeSpan duration)
        {
        }

        protected virtual void OnTouchMoved(List<CCTouch> touches, CCEvent ccevent)
        {
        }

        protected virtual void OnTouchEnded(List<CCTouch> touches, CCEvent ccevent)
        {
        }

        private void ScheduleUpdated(float dt)
        {
            this.OnUpdate();
        }

        private void TouchesStarted(List<CCTouch> touches, CCEvent ccevent)
        {
            Unschedule(LongTouch);
            lastTouches = touches;
            // IsDoubleTouch also records this start time. OnTouchedScreen still runs after a
            // double touch.
            if (IsDoubleTouch())
            {
                this.OnDoubleTouchedScreen(touches, ccevent);
            }
            else
            {
                this.movementCount = 0;
                this.Schedule(LongTouch, 1.0f);
            }
            this.OnTouchedScreen(touches, ccevent);
        }

        private void TouchesMove(List<CCTouch> touches, CCEvent ccevent)
        {
            // The counter is checked before it is incremented, so the first four move events keep
            // the pending hold and the fifth cancels it.
            if (movementCount > 3)
            {
                Unschedule(LongTouch);
            }
            lastTouches = touches;
            this.OnTouchMoved(touches, ccevent);
            movementCount++;
        }

        private void TouchesEnded(List<CCTouch> touches, CCEvent ccevent)
        {
            Unschedule(LongTouch);
            this.OnTouchEnded(touches, ccevent);
        }

        private bool IsDoubleTouch()
        {
            bool erg = false;
            if (DateTime.UtcNow - this.lastTouchTime < TimeSpan.FromMilliseconds(300))
            {
                erg = true;
            }
            this.lastTouchTime = DateTime.UtcNow;
            return erg;
        }

        private void LongTouch(float wert)
        {
            // The duration is measured from the most recent touch start.
            OnTouchHold(lastTouches, DateTime.UtcNow - lastTouchTime);
        }

        public static float WRS(float absolut)
        {
            return absolut * ReferenzScaleGlobal;
        }

        protected virtual void OnAndroidBackButtonClicked()
        {
        }

        public override void Visit()
        {
            base.Visit();
            try
            {
                bool wasPressed = backPressed;
                // Only a change from released to pressed fires the callback, so holding the key
                // triggers it once. Because the state is static, when two layers are visited in
                // the same frame only the first sees that change.
                backPressed = Microsoft.Xna.Framework.Input.GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed;
                if (backPressed && !wasPressed)
                {
                    OnAndroidBackButtonClicked();
                }
            }
            catch{}
        }     
    }
}
