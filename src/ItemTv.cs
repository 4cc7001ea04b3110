/*
 * A breakable TV plays one of several numbered radio sounds once added to the scene and shatters
 * on impact. A floor hit or NotCollected calls BringToExplode, which plays a bang, emits a glass
 * particle burst, spawns four CCTvSchrott debris pieces and flags the TV for destruction. Only the
 * NotCollected path awards 75 Punkte and releases bonus items, and Collected does nothing. Each
 * debris piece is its own physics body that inherits the TV's angle, flies off at random, fades
 * after a delay, and collides only with Boden after its first floor contact or a reaktive Rampe
 * impulse.
 */
using System;
using System.Collections.Generic;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
    public class ItemTv : ItemFun
    {
        /// <summary>
        /// The sound is created in the constructor but only started in AddedToScene and stopped in
        /// BringToExplode.
        /// </summary>
        readonly OsSound sound;

        public ItemTv (params object[] bonusItems)
            : base (GameAssets.GetItem ("TV-ok"), WRS (0.85f), bonusItems)
        {
            var filename = "ElvisRadio" + CCRandom.GetRandomInt (1, 3);
            sound = new OsSound (filename);
        }

        protected override void OnCreateBody (b2World world)
        {
            b2BodyDef bodyDef = new b2BodyDef ();
            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position.Set (PtM (Position.X), PtM (Position.Y));
            bodyDef.linearVelocity.Set (
                                    CCRandom.GetRandomFloat (-1.8f, 1.8f),
                                    CCRandom.GetRandomFloat (0, 3.8f));
            bodyDef.angularVelocity = CCRandom.GetRandomFloat (-0.5f, 0.5f);

            Body = world.CreateBody (bodyDef);

            b2PolygonShape shape = new b2PolygonShape ();
            // SetAsBox takes half extents, so the box measures 1.6 by 0.92 in world units.
            shape.SetAsBox (0.8f, 0.46f);

            b2FixtureDef fd = new b2FixtureDef ();
            fd.shape = shape;
            fd.density = 0.5f;
            fd.friction = 0.8f;
            fd.restitution = 0.05f;
            fd.filter.categoryBits = (ushort)Category.MoneyBox;
            fd.filter.maskBits = Boden + Item + Protagonist;
            Body.CreateFixture (fd);
            // Mass is forced after the fixture, since CreateFixture recomputes mass from density.
            Body.Mass = 1f;
        }

        protected override void AddedToScene ()
        {
            sound.Play ();
        }

        public override void Collected ()
        {
        }

        public override void NotCollected ()
        {
            // Only this path awards Punkte and bonus items; shattering on the floor gives neither.
            LM.I.AddPunkte (75, this);
            BringToExplode ();           
            // Deactivation comes after BringToExplode because that call still reads the body's
            // velocity and angle.
            Body.SetActive (false);

        }

        public override void OnBeginContact (b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            if (otherFixture.Is (Category.Rampe))
                return;

            // A floor hit shatters the TV with debris that starts fading at once and releases no
            // bonus items.
            if (otherFixture.Is (Category.Boden)) {
                BringToExplodeOnBoden ();
            } 
        }

        private void BringToExplodeOnBoden ()
        {
            BringToExplode (true);
        }


        /// <summary>
        /// Effects and debris use the current Position and Body.Angle, then the TV is flagged for
        /// destruction. The radio sound is stopped last.
        /// </summary>
        private void BringToExplode (bool boden = false)
        {
            float groundSpeed = Math.Abs (Body.LinearVelocity.y);

            GameSound.PlayBang ();

            CreateGlasSplitter ();
            CreateSchrottTeile (boden);

            ReadyForDestroy = true;
            if (!boden) {
                GenerateBonusItemsAfterDestroy ();
            }
            sound.Stop ();				
        }

        void CreateGlasSplitter ()
        {           
            // Glass shards are 50 short-lived additive particles drawn with the TV-brok-5 frame.
            // They are added to CCFenster.WinExplBatch only when that batch exists; otherwise the
            // emitter is attached nowhere.
            var expl = new CCParticleExplosion (Position);
            expl.TotalParticles = 50;
            expl.StartColor = new CCColor4F (224, 253, 255, 255);
            expl.StartColor = new CCColor4F (224, 253, 255, 255);
            expl.StartSize = 5;
            expl.EndSize = 6;
            expl.Life = 0.05f;
            expl.Speed = 290;

            CCSpriteFrame frm = GameAssets.GetItem ("TV-brok-5");
            expl.Texture = frm.Texture;
            expl.TextureRect = frm.TextureRectInPixels;
            expl.Scale = 0.85f;
            expl.BlendFunc = CCBlendFunc.Additive;
            expl.AutoRemoveOnFinish = true;
            if (CCFenster.WinExplBatch != null) {
                CCFenster.WinExplBatch.AddChild (expl);
            }
        }

        void CreateSchrottTeile (bool onBoden)
        {
            var x = Position.X;
            var y = Position.Y;

            // Four offsets around the TV's center, passed through WMS, one per piece. The pieces
            // are numbered 1 to 4 in this order, and the number picks each piece's frame and
            // shape.
            var posList = new List<CCPoint> (new CCPoint[] {				
                new CCPoint (x + WMS (45), y + WMS (21)),
                new CCPoint (x + WMS (37), y + WMS (-30)),
                new CCPoint (x + WMS (-23), y + WMS (22)),
                new CCPoint (x + WMS (-27), y + WMS (-25))
            });

            int nr = 1;
            foreach (CCPoint position in posList) {
                // Each piece receives the TV's body angle so it starts rotated like the TV.
                var schrott = new CCTvSchrott (nr, Body.Angle, Position);
                schrott.Scale = MyRefScale;
                schrott.Position = position;
                schrott.RotationX = RotationX;
                schrott.RotationY = RotationY;

                // On the floor path each piece also starts a FadeOut at once, on top of the one
                // its constructor schedules after 10 seconds.
                if (onBoden)
                    schrott.FadeOut (2, 10);

                LM.I.Level.Movables.Add (schrott, -1);

                nr++;
            }
        }
    }	

    /// <summary>
    /// One physics debris piece of a shattered TV; nr picks both its sprite frame and its collision
    /// shape.
    /// </summary>
    public class CCTvSchrott : CCFadebleSprite, IInteractWithRampe
    {
        static CCSpriteFrame GetFrame (int nr)
        {
            return GameAssets.GetItem ("TV-brok-" + nr);
        }

        readonly int nr;
        readonly float angle;

        public CCTvSchrott (int nr, float parentAngle, CCPoint parentPosition)
            : base (GetFrame (nr))
        {
            this.nr = nr;
            angle = parentAngle;

            BlendFunc = CCBlendFunc.NonPremultiplied;

            // Every piece fades 10 seconds after creation, whatever its contacts.
            ScheduleOnce (t => {
                FadeOut (5);   
            }, 10);
			// CreateSchrottTeile assigns MyRefScale right after construction, so this scale is
			// replaced there.
			Scale = WRS (0.85f); 
        }

        protected override void OnCreateBody (b2World world)
        {
            b2BodyDef bodyDef = new b2BodyDef ();
            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position.Set (PtM (Position.X), PtM (Position.Y));
            bodyDef.linearVelocity.Set (
                                    CCRandom.GetRandomFloat (-3, 3),
                                    CCRandom.GetRandomFloat (-4, -10)
            );
            bodyDef.angularVelocity = CCRandom.GetRandomFloat (-1.8f, 1.8f);
            // Uses the parent angle captured in the constructor, so the piece starts aligned with
            // the TV.
            bodyDef.angle = angle;

            Body = world.CreateBody (bodyDef);

            b2PolygonShape shape = new b2PolygonShape ();
            // Shapes by nr: pieces 1 and 2 are custom polygons, and pieces 3 and 4 are boxes with
            // half sizes 0.2 and 0.3.
            switch (nr) {
                case 1:
                    var v1 = new b2Vec2[4];
                    v1 [0].Set (-0.94f, 0.22f);
                    v1 [1].Set (0.72f, -0.38f);
                    v1 [2].Set (0.80f, -0.10f);
                    v1 [3].Set (0.60f, 0.12f); 
                    shape.Set (v1, 4);
                    break;

                case 2:
                    var v2 = new b2Vec2[5];
                    v2 [0].Set (0.04f, 0.62f);
                    v2 [1].Set (-0.44f, 0.20f);
                    v2 [2].Set (-0.68f, -0.38f);
                    v2 [3].Set (0.58f,  -0.38f);
                    v2 [4].Set (0.60f, 0.2f);
                    shape.Set (v2, 5);
                    break;

                case 3:
                    shape.SetAsBox (0.2f, 0.2f);
                    break;
                case 4:
                    shape.SetAsBox (0.3f, 0.3f);
                    break;
            }

            b2FixtureDef fd = new b2FixtureDef ();
            fd.shape = shape;
            fd.density = 0.15f;
            fd.restitution = 0.6f;
            fd.friction = 0.4f;
            fd.filter.categoryBits = (ushort)Category.Schrott;
            fd.filter.maskBits = Boden + Item + Protagonist;
            
			if (Body != null) {
				Body.CreateFixture (fd);
			} else {
				Parent.RemoveChild (this);
			}
        }

        protected bool HatteBodenKontakt;

        public override void OnBeginContact (b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            // Only the first floor contact starts the fade and narrows the filter. Every contact,
            // including later ones, plays a damage sound.
            if (!HatteBodenKontakt) {
                if (otherFixture.Is (Category.Boden)) {
                    HatteBodenKontakt = true;
                    FadeOut (2, 5);
                    DisableContact ();
                }
            }	

            PlayDamageSound ();
        }

        void PlayDamageSound ()
        {
            GameSound.PlayBang (CCRandom.GetRandomInt (4, 6), false);
        }

        void DisableContact ()
        {				
            // After this the piece collides only with Boden, so it drops past the protagonist and
            // items.
            Body.FixtureList.SetFilterData (new b2Filter 
            {
                categoryBits = (ushort)Category.Schrott,
                maskBits = (ushort)Category.Boden,
                groupIndex = 0
            });
        }

        /// <summary>
        /// Reaction to a reaktive Rampe: a random impulse, mostly sideways and somewhat upward,
        /// applied at the center of mass, then contacts are narrowed to Boden. Any exception, such
        /// as from a Body not yet created, is swallowed.
        /// </summary>
        public void DoReaktOnReaktiveRampe ()
        {
            try {
                float x = CCRandom.GetRandomFloat (-2.2f, 2.5f);
                float y = CCRandom.GetRandomFloat (0.6f, 1.0f); 
                Body.ApplyLinearImpulse (new b2Vec2 (x, y), Body.WorldCenter);
                DisableContact ();
            } catch {
            }
        }
    }
}
