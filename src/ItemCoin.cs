/*
 * A small coin is launched upward with random velocity and spin. It fakes a turning motion by
 * squeezing its sprite's X scale to near zero and back, and it randomly flashes a shine frame
 * during physics updates. Collecting it plays a sound and adds one coin plus its Punkte. On its
 * first floor contact it becomes less bouncy and grippier, drops the Rampe from its filter and
 * fades out five seconds later. The spin runs through a repeating schedule plus actions tracked in
 * drehungAction and drehungStopped, so it can be stopped and restarted cleanly.
 */
using System;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
    public class ItemCoin : ItemFun
    {
        /// <summary>
        /// Static factory that only places the coin; HeightMultiplikator stays 0, so the default
        /// launch range is used.
        /// </summary>
        public static void Generate (CCPoint position)
        {
            ItemCoin item = new ItemCoin ();
            item.Position = position;
            LM.I.Level.Movables.Add (item);
        }

        static readonly CCSpriteFrame coin = GameAssets.GetItem ("ItemCoin");
        static readonly CCSpriteFrame glanzCoin = 
            GameAssets.GetItem ("ItemCoin-glanz-1");
        int doGlanz;

        public int HeightMultiplikator { get; set; }

        public ItemCoin ()
            : base (coin, WRS (0.52f))
        {
            IsCollectAllowed = true;

            Punkte = 10;

            // Random offset picked once per coin and added on every update after the first floor
            // contact.
            bodenAbstand = CCRandom.GetRandomFloat (WMS (-50), WMS (150));

            StartDrehAnimation ();
        }

        int bounceCount = 3;
        private float bodenAbstand;

        protected override void OnCreateBody (b2World world)
        {
            b2BodyDef bodyDef = new b2BodyDef ();
            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position.Set (PtM (Position.X), PtM (Position.Y));
            // The vertical launch speed grows with HeightMultiplikator. A value of 10 moves the
            // upper bound from 15 to 25, which is how bags spill coins higher after harder
            // impacts.
            bodyDef.linearVelocity.Set (
                CCRandom.Next (-5, 5),
                CCRandom.Next (5, 15 + HeightMultiplikator)
            );
            bodyDef.angularVelocity = CCRandom.Next (-25, 25);

            Body = world.CreateBody (bodyDef);

            b2PolygonShape shape = new b2PolygonShape ();
            var vetices = new b2Vec2[6];
            vetices [0].Set (0, 0.17f);
            vetices [1].Set (-0.02f, 0.1f);
            vetices [2].Set (-0.02f, -0.1f);
            vetices [3].Set (0, -0.17f);
            vetices [4].Set (0.02f, -0.1f);
            vetices [5].Set (0.02f, 0.1f);

            shape.Set (vetices, 6);

            b2FixtureDef fd = new b2FixtureDef ();
            fd.shape = shape;
            fd.density = 0.01f;
            fd.friction = 0.03f;
            fd.restitution = CCRandom.GetRandomFloat (0.2f, 0.9f);
            fd.filter.categoryBits = (ushort)Category.Coin;
            // The coin starts out colliding with the floor, the protagonist and the Rampe.
            // DisableRampenContact later narrows this to Boden alone.
            fd.filter.maskBits = Boden + Protagonist + Rampe;

            if (Body != null) {
				Body.CreateFixture (fd);
				// Mass is set after CreateFixture because adding a fixture with nonzero density
				// recomputes the body's mass and would overwrite it.
				Body.Mass = 0.0001f;
			} else {
				Parent.RemoveChild (this);
			}
        }

        public override CCPoint PointsPosition {
            get {
                // The points label appears a random 40 to 80 (passed through WRS) above the Rampe
                // at the coin's X, not at the coin's own height.
                float y = LM.I.Level.Rampe.PositionY + WRS (CCRandom.GetRandomInt (40, 80));
                float x = PositionX;

                return new CCPoint (x, y);
            }
        }

        public override void UpdateTransformByPhysics ()
        {
            base.UpdateTransformByPhysics ();

            // Every third update re-rolls the frame, with a small chance of picking the shine
            // frame. The counter is reset past 11000, so it never grows without bound.
            if (doGlanz % 3 == 0) {
                if (CCRandom.Next (0, 7) == 0) {
                    SpriteFrame = glanzCoin;
                } else {
                    SpriteFrame = coin;
                }

                if (doGlanz > 11000)
                    doGlanz = 0;
            }

            doGlanz++;

            // the low friction on the floor messes the randomness
            // so we add a bit front offset, not visible due the physics maths based transforms
            if (HatteBodenKontakt) {
                // This runs on every update once HatteBodenKontakt is set, after the base call has
                // positioned the sprite. With bodenAbstand 20, X and Y each shift by 20 on that
                // update.
                PositionX += bodenAbstand;
                Position = new CCPoint 
                (Position.X, Position.Y + bodenAbstand);
            }
        }

        public override void Collected ()
        {
            GameSound.PlayBing ();

            ReadyForDestroy = true;

            LM.I.AddCoins (1);
            LM.I.AddPunkte (Punkte, this);

        }

        public override void NotCollected ()
        {
            PlayCoinContactSound ();
            // The post-decrement compares the old value, so with bounceCount 3 the calls see 3, 2,
            // 1, 0. The Rampe is dropped on the fourth call, and later calls keep counting below
            // zero without matching again.
            if (0 == bounceCount--) {
                DisableRampenContact ();
            }
        }

        public override void OnBeginContact (b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            // Rampe contacts produce no sound or state change here.
            if (otherFixture.Is (Category.Rampe))
                return;

            if (IsGroundContact (otherFixture)) {
                PlayGroundContactSound ();
                // One-time floor handling: lower restitution and higher friction damp further
                // bounces. The fade is scheduled only once, and the filter drops the Rampe.
                if (!HatteBodenKontakt) {
                    Body.FixtureList.Restitution = 0.2f;
                    Body.FixtureList.Friction = 1.5f;

                    ScheduleOnce (t => {
                        FadeOut (5);   
                    }, 5);

                    HatteBodenKontakt = true;

                    DisableRampenContact ();

                }

                // A check is scheduled on every floor contact, so repeated bounces each get their
                // own later check. Only a check that finds the coin nearly still vertically and
                // still spinning lays it flat.
                ScheduleOnce (t => {
					// only stop coin rotation when it really
					// liegt auf boden und bewegt sich nicht mehr
					if (Math.Abs (Body.LinearVelocity.y) <= 3 && !drehungStopped) {
						BringCoinToLiegePosition ();
					}
                }, 0.5f);
            }
			else {
				// A protagonist hit restarts the spin with a fixed 0.6 second period instead of a
				// random one.
				CCProtagonist p = otherFixture.Body.UserData as CCProtagonist;
				if (p != null) {
					StopDrehAnimation ();
					StartDrehAnimation (false, 0.6f);
				}

				PlayCoinContactSound ();
			}
        }

        void DisableRampenContact ()
        {
            // Only Boden remains in the mask, so the coin ignores the protagonist and the Rampe
            // from then on.
            Body.FixtureList.SetFilterData (
                    new b2Filter ((ushort)Category.Coin, 
                        (ushort)(Category.Boden), 0)
                );
        }

        static DateTime lastPlay;

        public static void PlayCoinContactSound ()
        {
            int wav = CCRandom.GetRandomInt (1, 4);
            GameSound.PlayCoin (wav, false);
        }

        void PlayGroundContactSound ()
        {
            // The static lastPlay is shared by every coin, which throttles ground sounds across
            // all coins to one per 200 milliseconds.
            if (DateTime.UtcNow - lastPlay > TimeSpan.FromMilliseconds (200)) {
                int wav = CCRandom.GetRandomInt (1, 4);
                GameSound.PlayCoin (wav);
                lastPlay = DateTime.UtcNow;
            }
        }

        float drehungDuration;
        CCActionState drehungAction;

        /// <summary>
        /// Stopping first ensures only one repeating SimulateDrehung schedule exists. The period is
        /// a random 0.2 to 2 seconds unless random is false.
        /// </summary>
        void StartDrehAnimation (bool random = true, float duration = 1)
        {
            StopDrehAnimation ();
            drehungStopped = false;

            if (random) {
                drehungDuration = CCRandom.GetRandomFloat (0.200f, 2f);
            } else {
                drehungDuration = duration;
            }

            // One cycle runs immediately because the repeating schedule first fires only after one
            // full interval.
            SimulateDrehung (0);
            Schedule (SimulateDrehung, drehungDuration);           
        }

        void SimulateDrehung (float dt)
        {
			// Each cycle squeezes X to 0.05 over half the period and restores it over the other
			// half. The restore is skipped once drehungStopped is set, so stopping mid-cycle
			// leaves whatever scale the stop caught.
			float halfDuration = drehungDuration / 2;
			CCScaleTo scale = new CCScaleTo (halfDuration, 0.05f, MyRefScale);
			drehungAction = RunAction (scale);

			ScheduleOnce (t => {
				scale = new CCScaleTo (halfDuration, MyRefScale);
				if (!drehungStopped)
					drehungAction = RunAction (scale);

			}, halfDuration);
			
        }

        // emulate weighted goes in center-point
        void BringCoinToLiegePosition ()
        {
            // Final resting look: a thin random X scale between 0.05 and 0.13, reached in 0.1
            // seconds, with no restore step.
            StopDrehAnimation ();
			
            float scalGoal = CCRandom.GetRandomFloat (0.05f, 0.13f);
            CCScaleTo scale = new CCScaleTo (0.1f, scalGoal, MyRefScale);
            
			drehungAction = RunAction (scale);
        }

        bool drehungStopped;

        void StopDrehAnimation ()
        {
            drehungStopped = true;

            Unschedule (SimulateDrehung);
            StopAction (drehungAction);
        }
    }
}
