using System;
using System.Collections.Generic;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// A window that opens and closes by touch and can break, be repaired or explode. Subclasses
    /// build the scrap.
    /// </summary>
    public abstract class CCFenster : CCSprite
    {
        /// <summary>
        /// Batch node der Splitterpartikel.
        /// </summary>
        public static CCParticleBatchNode WinExplBatch;

        public event Action<CCFenster> OpenChanged;

        public event Action<CCFenster> Broken;

        public event Action<CCFenster, int> Exploded;

        /// <summary>
        /// Wurde das Fenster zerstört und muss repariert werden.
        /// </summary>
        public bool IsBroken { get; private set; }

        /// <summary>
        /// Wurde das Fenster zerstört durch Explosion.
        /// </summary>
        public bool IsExploded { get; private set; }

        /// <summary>
        /// Blockiert das Fenster, so dass der Spieler es einmalig nicht nach dem Reparieren öffnen kann.
        /// </summary>
        public bool IsBlocked { get; set; }

        /// <summary>
        /// Die Wohnung, zu der dieses Fenster gehört.
        /// </summary>
        public CCWohnung Wohnung { get; set; }

        /// <summary>
        /// Played forward to open and reversed to close, 0.05 s per frame, so the first frame shows
        /// it closed.
        /// </summary>
        private readonly CCRepeat winAnimation;
        private readonly string typName;

        protected readonly List<CCFensterSchrott> schrottTeile = new List<CCFensterSchrott>(8);

        private readonly List<CCSpriteFrame> Frames;

        public CCFenster(CCSpriteFrame first, List<CCSpriteFrame> frames, string typName)
            : base (first)
        {
            var touchListener = new CCEventListenerTouchOneByOne();
            touchListener.OnTouchBegan += TouchStarted;
            AddEventListener(touchListener, this);
            this.typName = typName;

            BlendFunc = CCBlendFunc.NonPremultiplied;
            Frames = frames;
            var AnimFrames = new CCAnimation(frames, 0.05f);

            // Animation erstellen
            winAnimation = new CCRepeat(new CCAnimate(AnimFrames), 1);

            BlendFunc = CCBlendFunc.NonPremultiplied;
            AnchorPoint = CCPoint.AnchorMiddle;
        }

        /// <summary>
        /// Wird von RunOpeningAnimation benutzt.
        /// </summary>
        private CCActionState state;

        /// <summary>
        /// Besagt, ob das Fenster offen ist (true) oder geschlossen (false)
        /// </summary>
        private bool isOpened = false;

        /// <summary>
        /// Besagt, ob das Fenster offen ist (true) oder geschlossen (false).
        /// </summary>
        public bool IsOpened
        {
            get { return isOpened; }
            set
            {
                // An unchanged or broken window plays no animation or sound and raises no
                // OpenChanged.
                if (isOpened == value)
                    return;
                if (IsBroken)
                    return;

                isOpened = value;

                RunOpeningAnimation();

                GameSound.WindowOpen(value);

                if (OpenChanged != null)
                    OpenChanged(this);
            }
        }

        public void Open()
        {
            IsOpened = true;
        }

        public void Close()
        {
            IsOpened = false;
        }

        protected abstract void CreateBrokenWindow(bool closed);

        public void Break()
        {
            if (!IsBroken)
            {
                // Captured before isOpened changes, because the delayed callback needs the state
                // from before the break.
                bool itWasClosedBefore = !isOpened;
                IsBroken = true;
                // Set on the field, not the property, so no animation or OpenChanged runs. A
                // broken window counts as open.
                isOpened = true;

                StopAction(state);
                // The picture, scrap and sound come 0.1 s later, but Broken is raised at once.
                this.ScheduleOnce(t =>
                {
                    CreateBrokenWindow(itWasClosedBefore);

                    if (itWasClosedBefore)
                        CreateGlasSplitter();

                    // Zerstörung bildlich darstellen
                    SpriteFrame = GameAssets.GetWindowBroken(typName);
                    BlendFunc = CCBlendFunc.NonPremultiplied;

                    // Sound abspielen
                    GameSound.PlayBang(1);
                }, 0.1f);
                if (Broken != null)
                    Broken(this);
            }
            else
            {
                // Every repeated Break still raises Broken.
                if (Broken != null)
                    Broken(this);
            }
        }

        /// <summary>
        /// Repariert das gebrochene Fenster. Nichts passiert falls es nicht gebrochen ist.
        /// </summary>
        public void Repair()
        {
            if (IsBroken)
            {
                // Aus dem zerstörten Fenster wird wieder ein ganzes Fenster
                IsBroken = false;
                // The last frame is the open picture, matching isOpened, which Break left true.
                // Close then animates it shut and raises OpenChanged.
                SpriteFrame = Frames[Frames.Count - 1];
                BlendFunc = CCBlendFunc.NonPremultiplied;

                // Ersetzter Schrott entsorgen
                try
                {
                    foreach (var t in schrottTeile)
                        t.FlyDown();   // Objekt wird entfernt nach einiger Zeit
                    schrottTeile.Clear();
                }
                catch { }

                Close();
            }
        }

        /// <summary>
        /// Das Fenster explodiert.
        /// </summary>
        /// <param name="funkenZahl">Wird an die Exploded-Abonnenten weitergegeben.</param>
        public void Explode(int funkenZahl = 0)
        {
            IsExploded = true;
            // Break follows, so an already broken window still raises Broken here.
            Wohnung.Burn(CCWohnung.MaxBurn);

            Break();

            FireSound.PlayExplosion();

            // The 0.2 s delay runs after Break's 0.1 s scrap creation, so the scrap list is filled
            // by then. Clearing it keeps Repair from dropping these pieces again.
            this.ScheduleOnce(t =>
            {
                // Rennen hängen gelassene Schrottteile weg
                foreach (var t2 in schrottTeile)
                    if (t2.IsHanging)
                        t2.FlyAwayImpulse();
                schrottTeile.Clear();

                if (Exploded != null)
                    Exploded(this, funkenZahl);
            }, 0.2f);
        }

        private void RunOpeningAnimation()
        {
            // Laufende Animation abbrechen.
            if (state != null)
                StopAction(state);

            if (isOpened)
            {
                // Fenster öffnen
                state = RunAction(winAnimation);
            }
            else
            {
                // Fenster schließen
                var reversedAnimation = winAnimation.Reverse();
                state = RunAction(reversedAnimation);
            }
        }

        private bool TouchStarted(CCTouch touch, CCEvent ccevent)
        {
            bool isInside = IsThisTouched(touch.Location, ccevent);

            // A blocked window only bangs and does not claim the touch. IsBlocked is not reset
            // here.
            if (isInside && !IsBroken)
            {
                if (!IsBlocked)
                {
                    IsOpened = !IsOpened;
                    return true;
                }
                else
                    GameSound.PlayBang(6);
            }

            return false;
        }

        protected bool IsThisTouched(CCPoint touch, CCEvent ccevent)
        {
            // scale is world width over local width. The hit box keeps the right edge, moves the
            // left edge in by 40 * scale, the bottom down by 18 * scale and the top down by 9 *
            // scale. At scale 1, a box (0, 0, 100, 80) hits x 40 to 100 and y -18 to 71.
            var scale = BoundingBoxTransformedToWorld.Size.Width / BoundingBox.Size.Width;
            var inflationX = 40f*scale;
            var inflationY = 18 * scale;

            var x = BoundingBoxTransformedToWorld.Origin.X + inflationX;
            var y = BoundingBoxTransformedToWorld.Origin.Y - inflationY;
            var width = BoundingBoxTransformedToWorld.Size.Width - inflationX;
            var height = BoundingBoxTransformedToWorld.Size.Height + inflationY/2;

            var box = new CCRect(x, y, width, height);
            return box.ContainsPoint(touch);
        }

        private void CreateGlasSplitter()
        {
            // Die Splitterpartikel basieren auf einem ParticleExplosion-Batchnode (Einstellungen sind bis auf wenige Ausnahmen von CCParticleExplosion übernommen.
            // Da die Explosionspartikel von diesem Batch gesteuert werden, müssen sie noch in dem entsprechenden Objekt einsortiert werden:
            // LayerBattle.WindowExplosionLayer.
            var ps = new CCParticleExplosion(Position) {
                TotalParticles = 60,
                StartColor = new CCColor4F(224, 253, 255, 255),
                StartSize = 6f,
                EndSize = 6f,
                Life = .05f,
                Speed = 290,
            };
            var first = GameAssets.GetItem("Scherbe");
            ps.Texture = first.Texture;
            ps.TextureRect = first.TextureRectInPixels;
            ps.Scale = 0.75f;
            ps.AutoRemoveOnFinish = true;
            // Without WinExplBatch the splinters are never shown.
            if (WinExplBatch != null)
                WinExplBatch.AddChild(ps);
        }

        /// <summary>
        /// Gibt die drankommenden Schrottteile zurück (die Liste muss nicht gecacht werden).
        /// </summary>
        /// <returns></returns>
        public List<CCFensterSchrott> DranHaengendeSchrottTeile()
        {
            // A new list is returned on each call, so callers may change it.
            var list = new List<CCFensterSchrott>(8);
            try
            {
                foreach (var t in schrottTeile)
                    if (t.IsHanging)
                        list.Add(t);
            }
            catch
            {}
            return list;
        }
    }
}
