/*
 * Models one flat of the building as a physics sprite whose fire burns in stages 0 to MaxBurn, and
 * drives its fire, smoke and scorch effects. Events from the attached CCFenster switch the body on
 * and may raise the stage. Burn is the one method that changes the stage: it restarts the
 * BrandSchaden and ControlFire timers and raises FireStateChanged. ControlFire then escalates the
 * fire, breaks a closed window or ignites a random neighbour. Smoke depends on the flat above, and
 * fire spreads through the Linkes/Oben/Rechtes/Unten links, so these must be set before Nachbarn
 * is first read. Protagonist contact lowers the stage.
 */
#region Using

using System;
using System.Collections.Generic;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using CocosSharp;

#endregion

namespace FireFire
{
    public class CCWohnung : CCPhysicsSprite, ISupportFlyingPoints
    {
        /// <summary>
        /// Used as the upper bound for the random base particle count and stored as userData on the
        /// box fixture.
        /// </summary>
        const int FensterBereich = 22;
        public const int MaxBurn = 3;

        /// <summary>
        /// Opacity added per BrandSchaden tick and the value Burn resets the scorch overlay to;
        /// starting from 20 the overlay needs a dozen ticks to reach 255.
        /// </summary>
        private const int brandOpacityStep = 20;
        /// <summary>
        /// Loaded once for the type and shared by all flats; GetRandomTapete indexes it, so it must
        /// hold at least one frame.
        /// </summary>
        private static readonly List<CCSpriteFrame> tapeten = GameAssets.GetOrnamente();
        /// <summary>
        /// Links the flat and its window in both directions and subscribes to the window's events.
        /// Fire starts stopped and smoke starts with emission 0, so nothing shows until Burn and
        /// CheckSmoke run.
        /// </summary>
        public CCWohnung(CCFenster win, int stockWerk) : base(GetRandomTapete())
        {
            Fenster = win;
            Fenster.Wohnung = this;
            this.stockWerk = stockWerk;
            // Must be assigned before ChangeEncreasePeriod at the end of the constructor, which
            // reads Settings.EncreasePeriod.
            Settings = WohnungSettings.GetDefault();

            var offsetXBrand = this.BoundingBoxTransformedToWorld.Size.Width / 2;
            var offsetYBrand = this.BoundingBoxTransformedToWorld.Size.Height / 2;

            brandSchatten = new CCSprite(GameAssets.GetItem("BrandBg"));
            brandSchatten.BlendFunc = CCBlendFunc.NonPremultiplied;
            // Placed from the world bounding box size with a lower-left anchor so the overlay
            // covers the flat; it starts transparent and BrandSchaden fades it in.
            brandSchatten.Position = new CCPoint(BoundingBoxTransformedToWorld.Size.Center.X - offsetXBrand,
            BoundingBoxTransformedToWorld.Size.Center.Y - offsetYBrand);
            brandSchatten.AnchorPoint = CCPoint.AnchorLowerLeft;
            brandSchatten.Opacity = 0;
            AddChild(brandSchatten);

            Fenster.OpenChanged += WindowOpenedOrClosed;
            Fenster.Broken += OnWindowBroken;
            Fenster.Exploded += OnWindowExploded;

            // Random base particle count for this flat. Burn adds 0, 6 or 18 to it for stages 1 to
            // 3, so a base of 15 gives 15, 21 and 33 particles.
            initialParticelCount = CCRandom.Next(14,FensterBereich);
            Fire = new CCParticleFire(new CCPoint(0, 0));
            Fire.Life = 0.35f;
            Fire.TotalParticles = initialParticelCount;
            Fire.Speed = 140;
            Fire.EmissionRate = 100;
            Fire.StopSystem();

            Smoke = new CCParticleSmoke(new CCPoint(0, 0));
            Smoke.TotalParticles = 35;
            Smoke.StartSpin = 70;
            Smoke.EndSpin = 180;
            Smoke.EmissionRate = 0;
            Smoke.BlendFunc = CCBlendFunc.NonPremultiplied;
            Smoke.EndSize = 300;

            ChangeEncreasePeriod();
        }

        /// <summary>
        /// Static so it can be called in the base constructor argument, before any instance state
        /// exists.
        /// </summary>
        private static CCSpriteFrame GetRandomTapete()
        {
            int rnd = CCRandom.Next(0,tapeten.Count);
            return tapeten[rnd];
        }

        /// <summary>
        /// Highest stage this flat has ever reached; the BurnStufe setter only raises it, so it
        /// remains after the fire is put out.
        /// </summary>
        public int DirtLevel { get; private set; }
        public CCWohnung Linkes { get; set; }
        public CCWohnung Rechtes { get; set; }
        public CCWohnung Oben { get; set; }
        public CCWohnung Unten { get; set; }
        public WohnungSettings Settings { get; set; }

        public event Action<WohnungEventArgs> FireStateChanged;

        public CCFenster Fenster { get; private set; }
        /// <summary>
        /// Burning time that ControlFire must accumulate before its next escalation step;
        /// ChangeEncreasePeriod draws it again.
        /// </summary>
        public TimeSpan EncreasePeriod { get; set; }
        /// <summary>
        /// When true, GenerateFunken marks new sparks as not burning; StartFeuerwerk clears it.
        /// </summary>
        public bool GeneratesDeadFunken { get; set; }
        /// <summary>
        /// Set when the protagonist touches FeuerFixture and cleared when its solid fixture leaves;
        /// WohnungEventArgs reads it at the moment it is accessed.
        /// </summary>
        public CCProtagonist ProtagonistInContact { get; private set; }
        /// <summary>
        /// Thrown out and cleared the next time the window opens.
        /// </summary>
        public CCPhysicsSprite HiddenItem { get; set; }
        public readonly CCSprite brandSchatten;
        public readonly CCParticleSmoke Smoke;

        /// <summary>
        /// The kinematic body starts inactive, and window events switch it on. Both fixtures start
        /// as sensors. Burn makes FeuerFixture solid while the flat burns, so the protagonist then
        /// collides with the fire.
        /// </summary>
        protected override void OnCreateBody(b2World world)
        {
            var bodyDef = new b2BodyDef();
            bodyDef.position = new b2Vec2(PtM(Position.X + 1), PtM(Position.Y + 5));
            bodyDef.active = false;
            bodyDef.type = b2BodyType.b2_kinematicBody;
            Body = world.CreateBody(bodyDef);
            var shape = new b2PolygonShape();
            shape.SetAsBox(0.88f, 0.88f);
            var fixture = new b2FixtureDef();
            fixture.isSensor = true;
            fixture.shape = shape;
            fixture.density = 0;
            fixture.restitution = 1.0f;
            fixture.friction = 0.0f;
            fixture.userData = FensterBereich;
            fixture.filter.categoryBits = (ushort)Category.Fenster;
            fixture.filter.maskBits = (ushort)(Category.Grenze ^ Category.Protagonist);
            Body.CreateFixture(fixture);

            var circle = new b2CircleShape();
            circle.Radius = 0.40f;
            var circleFixture = new b2FixtureDef();
            circleFixture.shape = circle;
            circleFixture.density = 0.100f;
            circleFixture.friction = 0.6f; ;
            circleFixture.filter.categoryBits = (ushort)Category.Fenster;
            circleFixture.filter.maskBits = (ushort)(Category.Grenze ^ Category.Protagonist);
            circleFixture.isSensor = true;
            Body.CreateFixture(circleFixture);
        }

        /// <summary>
        /// Head of the body's fixture list; Burn toggles its IsSensor, and both contact callbacks
        /// react only to this fixture.
        /// </summary>
        private b2Fixture FeuerFixture { get { return Body.FixtureList; } }

        /// <summary>
        /// The body follows the window's open state, so opening allows contacts and closing stops
        /// them again.
        /// </summary>
        void WindowOpenedOrClosed(CCFenster window)
        {
            Body.SetActive(window.IsOpened);

            // An opened burning window gains one stage only when InflameOnOpen is set (GetDefault
            // leaves it false) and it is not raining.
            if (Settings.InflameOnOpen && IsBurning && window.IsOpened && !WetterManager.IsRainingNow)
            {
                Burn(BurnStufe + 1);   
            }

            // Runs after any stage change so the smoke matches both the new stage and the open
            // state.
            CheckSmoke();
            if (Fenster.IsOpened)
            {
                if (HiddenItem != null)
                {
                    ThrowOutOfWindow(HiddenItem);
                    // Cleared so the item is thrown out only once.
                    HiddenItem = null;
                }
                ___GenerateMoneyBag();
            }
        }

        /// <summary>
        /// Neighbours are ignited first, and only when this flat is at MaxBurn; then this flat
        /// grows one stage. At MaxBurn the clamp in Burn keeps the stage, but the call still
        /// restarts the timers and fire particles.
        /// </summary>
        private void OnWindowBroken(CCFenster window)
        {
            // The body is activated even when the window is not open.
            Body.SetActive(true);
            if (BurnStufe == MaxBurn)
            {
                foreach (var nachbar in Nachbarn)
                {
                    nachbar.Burn();
                }
            }
            if (IsBurning && !WetterManager.IsRainingNow)
            {
                Burn();
            }
            
            CheckSmoke();
        }

        /// <summary>
        /// Half of funkenZahl turbo sparks leave at once. After 0.5 s every neighbour's window is
        /// broken and more sparks follow every 0.05 s. Integer division drops an odd remainder, so
        /// funkenZahl 7 gives 3 immediate sparks.
        /// </summary>
        private void OnWindowExploded(CCFenster window, int funkenZahl)
        {
            Body.SetActive(true);

            ScheduleOnce(t =>
            {
                foreach (var nachbar in Nachbarn)
                {
                    nachbar.Fenster.Break();
                }

                Schedule(t2 => GenerateFunken(true), 0.05f, (uint)(funkenZahl / 2), 0);
            }, 0.5f);
                
                
            for (int i = 0; i < funkenZahl / 2; i++)
            {
                GenerateFunken(true);
            }
        }

        /// <summary>
        /// Nachbarn fills this on first read with the non-null neighbours, in the order left, top,
        /// right, bottom. Once it has entries, later changes to the neighbour links are not picked
        /// up.
        /// </summary>
        private readonly List<CCWohnung> nachbaren = new List<CCWohnung>(4);
        /// <summary>
        /// Diese Liste enthaelt alle Raeume mit denen diese interagiert, (i.e. wenn eine angezuendet wird, soll es auch brennen.)
        /// </summary>
        public List<CCWohnung> Nachbarn
        {
            get
            {
                if (nachbaren.Count == 0)
                {
                    if(Linkes != null) nachbaren.Add(Linkes);
                    if(Oben != null) nachbaren.Add(Oben);
                    if(Rechtes != null) nachbaren.Add(Rechtes);
                    if (Unten != null) nachbaren.Add(Unten);
                }
                return nachbaren;
            }
        }

        /// <summary>
        /// Reading Nachbarn inside the index fills the cached list before the element is fetched,
        /// so this works even if Nachbarn was never read before.
        /// </summary>
        public CCWohnung NachbarZufall
        {
            get { return nachbaren[CCRandom.Next(0, Nachbarn.Count)]; }
        }

        private int stockWerk;
        /// <summary>
        /// Current fire stage, 0..MaxBurn; 0 means not burning.
        /// </summary>
        private int burnStufe;
        /// <summary>
        /// Time ControlFire has accumulated since the last call to ChangeEncreasePeriod.
        /// </summary>
        private TimeSpan CurrentEncrease;
        /// <summary>
        /// Set only when the flat goes from not burning to burning, so OnFireStateChanged reports
        /// the length of the current fire.
        /// </summary>
        private DateTime burnStartTime;
        public int BurnStufe
        {
            get { return burnStufe; }
            // Clamps the value to 0..MaxBurn and only ever raises DirtLevel.
            private set
            {
                burnStufe = value;

                if (burnStufe < 0) burnStufe = 0;
                if (burnStufe > MaxBurn) burnStufe = MaxBurn;
                if (burnStufe > DirtLevel) DirtLevel = burnStufe;
            }
        }


        /// <summary>
        /// Gibt an, ob gerade am brennen ist.
        /// </summary>
        public bool IsBurning { get { return BurnStufe > 0; } }

        /// <summary>
        /// Adds one stage; at MaxBurn the clamp in Burn(int) leaves the stage unchanged.
        /// </summary>
        public void Burn()
        {
            Burn(BurnStufe+1);
        }

        /// <summary>
        /// Clamps stufe to 0..MaxBurn, so Burn(5) becomes 3 and Burn(-1) becomes 0. The flags are
        /// read before the stage is written, because the event, sound and timer reset below depend
        /// on the old stage.
        /// </summary>
        public void Burn(int stufe)
        {
            stufe = stufe > MaxBurn ? MaxBurn : stufe;
            stufe = stufe < 0 ? 0 : stufe;
            bool wasChangedStufe = BurnStufe != stufe;
            var islarger = BurnStufe < stufe;
            bool wasBurning = BurnStufe > 0;
            // Every call restarts the scorch fade at brandOpacityStep; BrandSchaden raises it
            // again.
            brandSchatten.Opacity = brandOpacityStep;
            BurnStufe = stufe;
            // Putting the fire out stops the damage and escalation timers and the fire particles.
            if (stufe == 0)
            {
                Unschedule(BrandSchaden);
                Fire.StopSystem();
                Unschedule(ControlFire);
            }
            else
            {
                // Only the change from not burning to burning starts a new fire duration.
                if(!wasBurning) SetBurnTimeStamp();
                Schedule(BrandSchaden, 0.2f);
                Fire.ResetSystem();
                // ControlFire runs every 2 seconds and adds that time toward EncreasePeriod.
                Schedule(ControlFire, 2);
                // After the clamp, stufe is 1..3 here, so the default case only repeats the stage
                // 3 values.
                switch (stufe)
                {
                    case 1:
                        SetFireProperty(life: 0.15f, particle: initialParticelCount, speed: 75, emission: 80);
                        break;
                    case 2:
                        SetFireProperty(life: .3f, particle: initialParticelCount + 6, speed: 140, emission: 100);
                        break;
                    case 3:
                        SetFireProperty(life: .40f, particle: initialParticelCount + 18, speed: 220, emission: 140);
                        break;
                    default:
                        SetFireProperty(life: .40f, particle: initialParticelCount + 18, speed: 220, emission: 140);
                        break;
                }

            }
            // Solid while burning and a sensor when out; contact handling depends on this.
            FeuerFixture.IsSensor = !IsBurning;
            // Only a real stage change restarts the escalation timer, plays the grow sound and
            // raises FireStateChanged with islarger as Encreased.
            if (wasChangedStufe)
            {
                ChangeEncreasePeriod();
                if(islarger) FireSound.PlayEncreaseFire();
                OnFireStateChanged(islarger);    
            }
            CheckSmoke();
        }

        /// <summary>
        /// Raises the overlay's ScaleY to at least the current stage but never lowers it.
        /// </summary>
        void SetFireProperty(float life, int particle, float speed, float emission)
        {
            Fire.Life = life;
            Fire.TotalParticles = particle;
            Fire.Speed = speed;
            Fire.EmissionRate = emission;
            if (brandSchatten.ScaleY < BurnStufe) brandSchatten.ScaleY = BurnStufe;
        }

        /// <summary>
        /// Smoke level is this flat's stage minus the stage of a burning flat above that has an
        /// open or broken window, floored at 0. Smoke shows only through an open or broken window.
        /// Stage 3 under a stage 2 flat gives level 1, the lightest smoke.
        /// </summary>
        private void CheckSmoke()
        {
            if(IsBurning)
            {
                if (Fenster.IsOpened || Fenster.IsBroken)
                {
                    int burnStufe = BurnStufe;
                    if (Oben != null)
                    {
                        if (Oben.IsBurning)
                        {
                            if (Oben.Fenster.IsOpened || Oben.Fenster.IsBroken)
                            {
                                burnStufe -= Oben.BurnStufe;
                                if (burnStufe < 0) burnStufe = 0;
                            }
                        }
                    }
                    // Levels 1 to 3 raise emission, speed and particle size while shortening
                    // particle life.
                    switch (burnStufe)
                    {
                        case 0:
                            Smoke.EmissionRate = 0;
                            break;
                        case 1:
                            Smoke.Speed = 130;
                            Smoke.Life = 13;
                            Smoke.EmissionRate = 2;
                            Smoke.EndSize = 250;
                            Smoke.StartSize = 50;
                            break;
                        case 2:
                            Smoke.Speed = 180;
                            Smoke.Life = 9;
                            Smoke.EmissionRate = 3;
                            Smoke.EndSize = 350;
                            Smoke.StartSize = 60;
                            break;
                        case 3:
                            Smoke.EmissionRate = 5;
                            Smoke.Speed = 230;
                            Smoke.Life = 7;
                            Smoke.EndSize = 500;
                            Smoke.StartSize = 90;
                            break;
                    }
                }
                else
                {
                    Smoke.EmissionRate = 0;
                }
            }
            else
            {
                Smoke.EmissionRate = 0;
            }

            // The smoke of the flat below depends on its upper neighbour, so the update passes
            // down through consecutive burning flats. It stops at a flat that is not burning or
            // has nothing below it.
            if(Unten != null)
            {
                if(Unten.IsBurning)
                    Unten.CheckSmoke();
            }
        }

        /// <summary>
        /// Removes count stages, and Burn clamps the result at 0. If the fire goes out, Burn(0) has
        /// just unscheduled BrandSchaden, so it is rescheduled here at 0.06 s and the scorch mark
        /// reaches full opacity in about 12 ticks. Otherwise the anti-burn flower effect plays.
        /// </summary>
        public void AntiBurn(int count)
        {
            if (IsBurning)
            {
                brandSchatten.Opacity = 0;
                Burn(BurnStufe - count);
                FireSound.PlayDecreaseFire();
                if (BurnStufe == 0)
                {
                    Schedule(BrandSchaden, 0.06f);
                }
                else
                {
                    ShowAntiBurnFire();
                }
                    
            }
        }

        /// <summary>
        /// Each tick adds brandOpacityStep of opacity, capped at 255. While burning it also grows
        /// ScaleY by 0.01 toward BurnStufe + 0.8, for example from 1 to 1.8 over 80 ticks (16 s) at
        /// stage 1. It unschedules itself only once scaling has stopped and opacity is 255.
        /// </summary>
        void BrandSchaden(float d)
        {
            if (brandSchatten.Opacity < 255)
            {
                if (brandSchatten.Opacity + brandOpacityStep < 255)
                {
                    brandSchatten.Opacity += brandOpacityStep;
                }
                else
                {
                    brandSchatten.Opacity = 255;
                }
            }

            if (brandSchatten.ScaleY < BurnStufe + 0.8f && IsBurning)
            {
                brandSchatten.ScaleY += 0.01f;
            }
            else
            {
                if (brandSchatten.Opacity == 255)
                {
                    Unschedule(BrandSchaden);
                }
            }
        }

        /// <summary>
        /// Once the accumulated time passes EncreasePeriod, it draws a new period and takes one
        /// step. Below MaxBurn the flat grows a stage. At MaxBurn a closed window is broken after a
        /// warning, and with an open window a random neighbour is ignited if it allows it. Rain
        /// blocks the step only while the window is open.
        /// </summary>
        void ControlFire(float d)
        {
            if (IsBurning && Settings.IsInflamebleByMyself)
            {
                CurrentEncrease += TimeSpan.FromSeconds(d);
                if (CurrentEncrease >EncreasePeriod)
                {
                    ChangeEncreasePeriod();
                    if (!WetterManager.IsRainingNow || !Fenster.IsOpened)
                    {
                        if (BurnStufe != MaxBurn)
                        {
                            Burn();
                        }
                        else if (!Fenster.IsOpened)
                        {
                            WarningBevoreBreakWindow();
                            // Checks again after 3 s, so a window opened during the warning is not
                            // broken.
                            Action<float> breakWindow = t =>
                            {
                                if (!Fenster.IsOpened)
                                    Fenster.Break();
                            };
                            ScheduleOnce(breakWindow, 3);
                        }
                        else
                        {
                            var nachbar = NachbarZufall;
                            if (nachbar.Settings.IsInflamebleByNachbar)
                            {
                                nachbar.Burn(); 
                            }
                        }
                    }
                }
            }

            // Separately from escalation, a burning flat with an open window may throw a spark on
            // each tick.
            if (Fenster.IsOpened && IsBurning && IstFunkenWahrscheinlich)
            {
                GenerateFunken();
            }
        }

        /// <summary>
        /// Two beeps 0.15 s apart plus the flower effect, played 3 s before ControlFire breaks the
        /// window.
        /// </summary>
        public void WarningBevoreBreakWindow()
        {
            GameSound.PlayBing(4);
            ScheduleOnce(t =>
                {
                    GameSound.PlayBing(4);
                }, 0.15f);
            ShowAntiBurnFire();
        }

        /// <summary>
        /// Restarts the first flower particle child if one exists and returns. Otherwise it adds a
        /// new one at z-order 10. Any exception is caught and ignored.
        /// </summary>
        private void ShowAntiBurnFire()
        {

            try
            {
                foreach (var child in Children)
                {
                    CCParticleFlower flower = child as CCParticleFlower;
                    if (flower != null)
                    {
                        flower.ResetSystem();
                        return;
                    }

                }

                CCParticleFlower fire = EffectProvider.Instance.GetAntiBurnEffect();
                AddChild(fire, 10);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// True when CCRandom.Next(0, upperBound) returns 0. Higher stages divide FunkenChance, so
        /// with the default 16 the bound is 16, 8 and 5 for stages 1 to 3. Stage 0 keeps the full
        /// value, which avoids dividing by zero.
        /// </summary>
        bool IstFunkenWahrscheinlich
        {
            get
            {
                if (Settings.FunkenErlaubt)
                {
                    int chance = Settings.FunkenChance;
                    var upperBound = burnStufe == 0 ? chance : chance/burnStufe;
                    var rnd = CCRandom.Next(0,upperBound);
                    return rnd == 0;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Resets the accumulated time and draws a whole number of seconds between
        /// Settings.EncreasePeriod.X and .Y (15 and 22 by default).
        /// </summary>
        private void ChangeEncreasePeriod()
        {
            CurrentEncrease = TimeSpan.FromSeconds(0);
            EncreasePeriod = TimeSpan.FromSeconds((double) CCRandom.GetRandomInt((int) Settings.EncreasePeriod.X, (int) Settings.EncreasePeriod.Y));
        }

        /// <summary>
        /// Gibt den Punkt zurueck, wo der Text angezeigt wird.
        /// </summary>
        public CCPoint PointsPosition
        {
            // The flat's horizontal centre, raised above its vertical centre by WMS(20f).
            get
            {
                var xx = PositionX + ScaledContentSize.Width/2;
                var yy = PositionY + ScaledContentSize.Height / 2 + WMS(20f);
                return new CCPoint( xx , yy);
            }
        }
        /// <summary>
        /// Left empty so the sprite keeps its own position instead of following its body.
        /// </summary>
        public override void UpdateTransformByPhysics()
        {
            
        }
        /// <summary>
        /// Records only a protagonist touching FeuerFixture.
        /// </summary>
        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
        {
            if (myFixture == FeuerFixture && otherFixture.Is(Category.Protagonist))
            {
                var prot = otherFixture.Body.UserData as CCProtagonist;
                if (prot != null)
                {
                    ProtagonistInContact = prot;
                }
            }
        }

        /// <summary>
        /// When the protagonist's solid fixture leaves a burning flat, the flat is credited to it
        /// and the fire drops one stage. AntiBurn runs before ProtagonistInContact is cleared, so
        /// the FireStateChanged args created during it report BurnedDownByHero.
        /// </summary>
        public override void OnEndContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
        {
            if (myFixture == FeuerFixture)
            {
                var prot = otherFixture.Body.UserData as CCProtagonist;
                if (prot != null && !otherFixture.IsSensor)
                {
                    if (IsBurning)
                    {
                        prot.ContactInfo.AddWohnung(this);
                        prot.SwitchWindowContact(false);
                        AntiBurn(1);
                    }
                    ProtagonistInContact = null;
                }
            }
        }

        protected void SetBurnTimeStamp()
        {
            burnStartTime = DateTime.UtcNow;
        }
        /// <summary>
        /// BurnDuration is measured from the last change to burning, and handlers run synchronously
        /// inside this call.
        /// </summary>
        protected void OnFireStateChanged(bool encrease)
        {
            var time = DateTime.UtcNow - burnStartTime;
            var args = new WohnungEventArgs(this, time, encrease);
            if (FireStateChanged != null) FireStateChanged(args);

        }


        /// <summary>
        /// Ignores a null sequence and passes each item to the single-item overload.
        /// </summary>
        public void ThrowOutOfWindow( IEnumerable<CCPhysicsSprite> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    ThrowOutOfWindow(item);
                }
            }
        }

        /// <summary>
        /// Opens a closed window first, then places the item at the flat's position and adds it to
        /// the level's movables.
        /// </summary>
        public void ThrowOutOfWindow(CCPhysicsSprite item)
        {
            if (item != null)
            {
                if (! Fenster.IsOpened)
                {
                    Fenster.Open();
                }
                item.Position = Position;
                LM.I.Level.Movables.Add(item);
            }

        }
        #region Random Generator

        public void ___GenerateMoneyBag()
        {
        }

        /// <summary>
        /// Adds eight coins at the flat's position.
        /// </summary>
        public void ____GenerateCoin()
        {
            for (int i = 0; i < 8; i++)
            {
                ItemCoin c = new ItemCoin();
                c.Position = Position;
                LM.I.Level.Movables.Add(c);
            }
        }

        /// <summary>
        /// Each spark starts at the flat, with its scale and a reference back to it. Only non-turbo
        /// sparks play the spark sound, so the bursts from OnWindowExploded are silent.
        /// </summary>
        public void GenerateFunken(bool isTurbo = false)
        {
            var funken = new CCFunken(Position);
            funken.Scale = Scale;
            funken.Ursprung = this;
            funken.IsTurbo = isTurbo;
            funken.IsBurning = !GeneratesDeadFunken;
            LM.I.Level.Movables.Add(funken);
            if(!isTurbo)
            FireSound.PlayFireFunken();
        }
        #endregion


        /// <summary>
        /// Emits one spark per second while the flat burns with an open window. Each spark is turbo
        /// with the odds of IstFunkenWahrscheinlich, and RunFeuerWerk stops the display once the
        /// fire is out.
        /// </summary>
        public void StartFeuerwerk()
        {
            GeneratesDeadFunken = false;
            IsFeuerwerk = true;
            Schedule(RunFeuerWerk, 1);
        }

        public void StopFeuerwerk()
        {
            IsFeuerwerk = false;
            Unschedule(RunFeuerWerk);
        }

        public bool IsFeuerwerk { get; set; }

        private void RunFeuerWerk(float dt)
        {
            if (IsBurning)
            {
                if (Fenster.IsOpened)
                {
                    bool isTurbo = IstFunkenWahrscheinlich;
                        
                    GenerateFunken(isTurbo);
                }
            }
            else
            {
                StopFeuerwerk();
            }
        }

        /// <summary>
        /// Created stopped in the constructor; Burn restarts it and sets its values for each stage.
        /// </summary>
        public CCParticleFire Fire;
        public CCPoint FirePosition;
        int initialParticelCount;
    }
}
