/*
 * A wobbling bag holds CoinCount coins and either pays them out or spills them. Collecting pays
 * all coins at once, except in RampeMode.Eisen, where the bag bursts instead. A first floor hit or
 * a fast protagonist hit bursts it, and slower protagonist hits release one coin each. Bursting
 * squashes the sprite, fades it out and, when IsPlatzbar is set, spawns 70 percent of the
 * remaining coins as ItemCoin objects whose launch height grows with the impact speed. The idle
 * wobble alternates its squashed axis on each repeating cycle until a burst stops it through
 * wackelnStopped.
 */
using System;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
    public class ItemMoneyBag : ItemFun
    {
        public static ItemMoneyBag Generate (int coinsInside = 10)
        {
            return new ItemMoneyBag (coinsInside);
        }

        public int CoinCount { get; private set; }

        public bool IsPlatzbar{ get; set;}

        public ItemMoneyBag (int coinsInside = 10)
            :base (GameAssets.GetItem ("ItemSack"), WRS (1))
        {
            CoinCount = coinsInside;
            IsCollectAllowed = true;
            IsPlatzbar = true;

            StartWackelAnimation ();
        }

        protected override void OnCreateBody (b2World world)
        {
            b2BodyDef bodyDef = new b2BodyDef ();
            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position.Set (PtM (Position.X), PtM (Position.Y));

            Body = world.CreateBody (bodyDef);

            b2PolygonShape shape = new b2PolygonShape ();
            var vetices = new b2Vec2[7];
            vetices [0].Set (0f, 0.84f);			
            vetices [1].Set (-0.45f, 0.20f);		
            vetices [2].Set (-0.61f, -0.34f);
            vetices [3].Set (-0.27f, -0.52f);
            vetices [4].Set (0.3f,  -0.52f);
            vetices [5].Set (0.72f, -0.33f);
            vetices [6].Set (0.50f, 0.21f);
            shape.Set (vetices, 7);

            b2FixtureDef fd = new b2FixtureDef ();
            fd.shape = shape;
            fd.density = 0.5f;
            fd.friction = 0.8f;
            fd.restitution = 0.05f;
            fd.filter.categoryBits = (ushort)Category.MoneyBag;
            fd.filter.maskBits = Boden + Item + Protagonist;
            Body.CreateFixture (fd);
            // Mass is forced after the fixture, since CreateFixture recomputes mass from density.
            Body.Mass = 1f;
        }

        public override void Collected ()
        {
            // With the Rampe in Eisen mode a collected bag bursts instead of paying. The fixed
            // speed 5 becomes a HeightMultiplikator of (int)(5 * 0.4) = 2 for the spilled coins.
            var explodeOnCollect = 
                LM.I.Level.Rampe.Mode == RampeMode.Eisen;
            if (explodeOnCollect == true) {
                BringBagToExplodeOnBottom (5);
                return;
            }

            ReadyForDestroy = true;
            // CoinCount is zeroed after paying, so any later burst or single-coin release from
            // this bag spawns nothing.
            if (CoinCount > 0) {
                GameSound.PlayEffect ("sounds/coins/cash-sound");
                LM.I.AddCoins (CoinCount);
                // Each coin counts as 10 Punkte, so a bag of 10 adds 10 coins and 100 Punkte.
                LM.I.AddPunkte (CoinCount * 10, this);
                CoinCount = 0;
            }
        }

        public override void NotCollected ()
        {
            BringBagToExplodeOnBottom (5);
            // The body is deactivated 0.05 seconds after the burst starts, taking the bag out of
            // the simulation while its animation and scheduled spill run.
            ScheduleOnce (t => Body.SetActive (false), 0.05f);
        }

        public override void OnBeginContact (b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            // Rampe contacts are recognized by the other body's UserData type rather than by
            // filter category.
            if (otherFixture.Body.UserData as CCRampe != null) {
                return;
            }

            if (IsGroundContact (otherFixture)) {
                if (!HatteBodenKontakt) {
                    // The first floor hit bursts with the vertical landing speed. Landing at 12
                    // gives (int)(12 * 0.4) = 4 as the spilled coins' HeightMultiplikator.
                    float groundSpeed = Math.Abs (myFixture.Body.LinearVelocity.y);

                    BringBagToExplodeOnBottom (groundSpeed);

                    DisableRampenContact ();
                    HatteBodenKontakt = true;
                }
            } else {
                var p = otherFixture.Body.UserData as CCProtagonist;
                if (p != null) {
                    float pSpeed = Math.Abs (otherFixture.Body.LinearVelocity.y);

                    // Above vertical speed 18 the protagonist bursts the bag. Otherwise each hit
                    // releases one coin launched with the truncated speed, so 7.9 gives 7.
                    if (pSpeed > 18) {
                        BringBagToExplodeOnBottom (5);
                        return;
                    }

                    GenerateOneCoin ((int)pSpeed);
                }
            }
        }

        void DisableRampenContact ()
        {
            // Only Boden remains in the mask, so after its first floor contact the bag stops
            // hitting the protagonist and items.
            Body.FixtureList.SetFilterData (
                    new b2Filter ((ushort)Category.MoneyBox, (ushort)Category.Boden, 0)
                );
        }

        float wackelDuration;
        CCActionState wackelAction;

        void StartWackelAnimation ()
        {
            StopWackelAnimation ();
            wackelnStopped = false;

            // The period is a random 0.4 to 1.5 seconds, chosen once per start and reused for
            // every cycle.
            wackelDuration = CCRandom.GetRandomFloat (0.4f, 1.5f);


            // One cycle runs at once because the repeating schedule first fires only after one
            // period.
            RunAnimation (0);
            Schedule (RunAnimation, wackelDuration);            
        }

        bool alternator;

        void RunAnimation (float dt)
        {
            // Each cycle squashes one axis to 89 percent and then tilts by 2 in a sequence, and a
            // half-period callback restores scale and skew. Because alternator flips at the end,
            // one cycle squashes X and the next squashes Y.
            float halfDuration = wackelDuration / 2;

            float scaleMin = MyRefScale * 0.89f;
            float scalEndX = alternator ? scaleMin : MyRefScale;
            float scalEndY = alternator ? MyRefScale : scaleMin;

            int skewOrientation = CCRandom.GetRandomInt (0, 1) == 0 ? -1 : 1;
            float skewPower = 2;

            CCScaleTo scale = new CCScaleTo (halfDuration, scalEndX, scalEndY);
            CCSkewTo skew = new CCSkewTo (halfDuration, skewPower * skewOrientation, 0);
            CCSequence secuence = new CCSequence (scale, skew);
            wackelAction = RunAction (secuence);

            ScheduleOnce (t => {
                scale = new CCScaleTo (halfDuration, MyRefScale);
                skew = new CCSkewTo (halfDuration, 0, 0);
                secuence = new CCSequence (scale, skew);

                if (!wackelnStopped)
                    wackelAction = RunAction (secuence);
            }, halfDuration);

            alternator = !alternator;
        }

        /// <summary>
        /// Burst sequence: a flat squash over 0.2 seconds, then a short tall stretch; the stretch
        /// and the fade plus coin spawn share the same 0.2 second delay. The parameter only sets
        /// the spilled coins' launch height.
        /// </summary>
        void BringBagToExplodeOnBottom (float groundSpeed)
        {
			GameSound.PlayEffect ("sounds/coins/bag-broke");

            StopWackelAnimation ();

            CCScaleTo scale = new CCScaleTo (0.2f, MyRefScale * 1.1f, 0.2f);
            wackelAction = RunAction (scale);

            ScheduleOnce (t => {
                scale = new CCScaleTo (0.05f, MyRefScale, MyRefScale * 1.2f);
                wackelAction = RunAction (scale);
            }, 0.2f);

            ScheduleOnce (t => {
                FadeOut (20);
                GenerateCoins ((int)(groundSpeed * 0.4f));
            }, 0.2f);
        }

        bool wackelnStopped = false;

        void StopWackelAnimation ()
        {
            // The pending restore callback of the current wobble cycle checks this flag, so
            // stopping mid-cycle prevents it from overriding the burst animation.
            wackelnStopped = true;
            Unschedule (RunAnimation);
            StopAction (wackelAction);
        }

        public void GenerateCoins (int highMax)
        {
            // Nothing spawns when IsPlatzbar is false, and CoinCount is then left as it was.
            if (IsPlatzbar) {
                var ghCoinPosition = new CCPoint (
                                    Position.X,
                                    Position.Y + ScaledContentSize.Height * 2.5f);			

                // The spill keeps 70 percent, truncated: 10 coins give 7, and a single coin gives
                // 0.
                CoinCount = (int)(CoinCount * 0.7f);

                for (int i = 0; i < CoinCount; i++) {
                    var coin = new ItemCoin ();
                    coin.HeightMultiplikator = highMax;
                    coin.Position = ghCoinPosition;
                    LM.I.Level.Movables.Add (coin);
                }

                // Zeroing makes a second burst spawn nothing more.
                CoinCount = 0;
            }
        }

        public void GenerateOneCoin (int highMax)
        {
            // Does nothing once the bag is empty. Each call moves one coin out and starts it one
            // bag height above the bag.
            if (CoinCount > 0) {
                GameSound.PlayEffect ("sounds/coins/coin-down-4");
                var ghCoinPosition = new CCPoint (
                                         Position.X,
                                         Position.Y + ScaledContentSize.Height);			

                var coin = new ItemCoin ();
                coin.HeightMultiplikator = highMax;
                coin.Position = ghCoinPosition;

                LM.I.Level.Movables.Add (coin);

                CoinCount--;
            }
        }
    }
}
