/*
 * A melon item that is launched with random speed and spin. It bursts into CCMelonSchrott pieces
 * when it touches the ground, takes a hard hit or is left uncollected. The burst size comes from
 * ExplosionKind or, for Auto and OnBottom, from the vertical speed. Pieces copy the melon's body
 * motion while they are built, so they must be created while its Body exists. They are then handed
 * to LM.I.Level.Movables. Large pieces can burst again, and pieces leaving a non-reactive ramp
 * drop CCMiniMelonStuck bits. Bursts add particle sprays to CCFenster.WinExplBatch when that batch
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Box2D.Common;
using Box2D.Collision.Shapes;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using Microsoft.Xna.Framework.Graphics;
using CocosSharp;

namespace FireFire
{
    public class ItemMelon : ItemFun
    {
        /// <summary>
        /// Set only when the protagonist caused a hard-hit burst, and read by PointsPosition.
        /// </summary>
        bool explodedInAir; 

        public ItemMelon()
            : base(GameAssets.GetItem("Wassermelone"), CCPhysicsSprite.WRS(0.9f))
        {
        }

        protected override void OnCreateBody(b2World world)
        {
            b2BodyDef bd = new b2BodyDef();
            bd.type = b2BodyType.b2_dynamicBody;
            bd.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
            // Random launch: x speed in -8.8..8.8, y speed in -2..15, and spin of up to 15.5
            // either way.
            bd.linearVelocity = new b2Vec2(
                CCRandom.GetRandomFloat(-8.8f, 8.8f),
                CCRandom.GetRandomFloat(-2.0f, 15.0f)
                );
            bd.angularVelocity = CCRandom.GetRandomFloat(-15.5f, 15.5f);

            Body = world.CreateBody(bd);
            // If the world returns no body, the sprite is removed from its parent and no fixture
            // is made.
            if (Body == null)
            {
                Debug.WriteLine("Cannot create body for Item (Melon)");
                Parent.RemoveChild(this);
            }
            else
            {
                b2PolygonShape shape = new b2PolygonShape();
                // Eleven-vertex outline of the whole melon in body units; the count argument
                // equals the array length.
                shape.Set(new b2Vec2[] { 
                    new b2Vec2(-0.46f, 0.48f),
                    new b2Vec2(-0.70f, 0.30f),
                    new b2Vec2(-0.78f, 0.10f),
                    new b2Vec2(-0.74f, -0.18f),
                    new b2Vec2(-0.60f, -0.32f),
                    new b2Vec2(-0.26f, -0.50f),
                    new b2Vec2(0.34f, -0.50f),
                    new b2Vec2(0.68f, -0.36f),
                    new b2Vec2(0.82f, -0.10f),
                    new b2Vec2(0.74f, 0.32f),
                    new b2Vec2(0.30f, 0.54f),
                },11);
                b2FixtureDef fd = new b2FixtureDef();
                fd.shape = shape;
                fd.density = 0.1f;
                fd.friction = 0.5f;
                fd.restitution = 0.25f;
                // As Schrott it collides with boundaries, ground, ramp, protagonist, items and
                // other Schrott. It does not collide with Fenster, Coin or any other category left
                // out of the mask.
                fd.filter.categoryBits = (ushort)Category.Schrott;
                fd.filter.maskBits = (ushort)(Category.Grenze | Category.Boden |
                                            Category.Rampe | Category.Protagonist |
                                            Category.Item | Category.Schrott);
                Body.CreateFixture(fd);
            }
        }

        protected override void AddedToScene()
        {
        }

        public override CCPoint PointsPosition
        {
            get
            {
                // After a protagonist hit, the points fly from where the melon burst rather than
                // from the base position.
                if (explodedInAir)
                    return Position;
                else
                    return base.PointsPosition;
            }
        }
        
        public override void Collected()
        {
        }

        /// <summary>
        /// Awards 50 points and then bursts: Large on a reactive ramp, otherwise sized by vertical
        /// speed. The pieces read the body's velocity and angle while they are built, which happens
        /// before the body is deactivated.
        /// </summary>
        public override void NotCollected()
        {
            LM.I.AddPunkte(50, this, true);


            if (LM.I.Level.Rampe.Mode == RampeMode.Reaktiv)
            {
                // Es sieht blöde aus, wenn die Melone auf der Rampe schwimmt
                BringToExplode(ExplosionKind.Large);
            }
            else
            {
                BringToExplode(ExplosionKind.Auto);
            }

            Body.SetActive(false);            
        }


        /// <summary>
        /// Auto and OnBottom both pick the recipe from vertical speed. Small, Medium and Large
        /// force recipes of three or four, five and seven pieces.
        /// </summary>
        enum ExplosionKind { Auto , Small , Medium , Large, OnBottom };

        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            // Ramp contacts are ignored here, and any ground contact bursts the melon at once.
            if (otherFixture.Is(Category.Rampe))
            {
                return;
            }

            if (otherFixture.Is(Category.Boden))
            {
                BringToExplode(ExplosionKind.OnBottom);
                return;
            }
                
            
            if (otherFixture.Body != null)
            {
                var col = GetCollisionVector(otherFixture);
                
                // Boundary hits never burst the melon and fall through to the touch sound.
                if (!(otherFixture.Is(Category.Grenze)))
                {
                    // The components are compared signed, so only one above +25 counts. A vector
                    // of (-30, 10) only plays the touch sound, while (30, 10) gives a Medium
                    // burst.
                    if (col.Y > 25 || col.X > 25)
                    {
                        // A protagonist hit also awards 150 points and marks the burst as
                        // happening in the air.
                        if (otherFixture.Is(Category.Protagonist))
                        {
                            explodedInAir = true;
                            LM.I.AddPunkte(150, this, true);
                        }

                        BringToExplode(ExplosionKind.Medium);

                        return;
                    }
                }

                OsSound.PlaySound("MelonTouch", 1);
            }
        }

        private void TryToExplode(b2Fixture otherFixture)
        {
        }

        /// <summary>
        /// Plays the burst sound, sprays particles and spawns the pieces. It then flags the melon
        /// with ReadyForDestroy instead of removing it directly.
        /// </summary>
        private void BringToExplode(ExplosionKind kind)
        {
            OsSound.PlaySound("MelonExplode", 0);

            CreateExplosionSplitter();
            CreateSchrottTeile(kind);
            ReadyForDestroy = true;
        }

        private void CreateExplosionSplitter()
        {
            // 55 particles textured with the Wassermelone-6 frame; nothing is shown when
            // WinExplBatch is null.
            var partSys = new CCParticleExplosion(Position);

            partSys.TotalParticles = 55;

            partSys.StartColor = new CCColor4F(224, 253, 255, 255); 
            partSys.EndColor = new CCColor4F(224, 253, 255, 255); 
            partSys.StartSize = 2f;
            partSys.EndSize = 5f;
            partSys.Life = 0.05f;
            partSys.Speed = 290;
            
            var frame = GameAssets.GetItem("Wassermelone-6");

            partSys.Texture = frame.Texture;
            partSys.TextureRect = frame.TextureRectInPixels;

            partSys.Scale = 0.9f;

            partSys.BlendFunc = CCBlendFunc.AlphaBlend;

            partSys.AutoRemoveOnFinish = true;

            if (CCFenster.WinExplBatch != null)
                CCFenster.WinExplBatch.AddChild(partSys);
        }

        private void CreateSchrottTeile(ExplosionKind kind)
        {
            var teile = new List<CCMelonSchrott>();

            // exp1 builds pieces 1 and 2, one piece numbered by GetRandomInt(5, 6), and sometimes
            // a second such piece.
            Action exp1 = () =>
            {
                teile.Add(new CCMelonSchrott(1, this, this.Position));
                teile.Add(new CCMelonSchrott(2, this, this.Position));
                teile.Add(new CCMelonSchrott(CCRandom.GetRandomInt(5, 6), this, this.Position));
                if (CCRandom.GetRandomInt(0, 1) == 0)
                    teile.Add(new CCMelonSchrott(CCRandom.GetRandomInt(5, 6), this, this.Position));
            };

            // exp2 builds five pieces: 1, 3, 4, one from GetRandomInt(5, 6), and 6.
            Action exp2 = () =>
            {
                teile.Add(new CCMelonSchrott(1, this, this.Position));
                teile.Add(new CCMelonSchrott(3, this, this.Position));
                teile.Add(new CCMelonSchrott(4, this, this.Position));
                teile.Add(new CCMelonSchrott(CCRandom.GetRandomInt(5, 6), this, this.Position));
                teile.Add(new CCMelonSchrott(6, this, this.Position));
                
            };

            // exp3 builds seven smaller pieces: 3 and 4 twice each, two from GetRandomInt(5, 6),
            // and 6. Pieces 1 and 2 are left out.
            Action exp3 = () =>
                {
                    teile.Add(new CCMelonSchrott(3, this, this.Position));
                    teile.Add(new CCMelonSchrott(4, this, this.Position));
                    teile.Add(new CCMelonSchrott(3, this, this.Position));
                    teile.Add(new CCMelonSchrott(4, this, this.Position));
                    teile.Add(new CCMelonSchrott(CCRandom.GetRandomInt(5, 6), this, this.Position));
                    teile.Add(new CCMelonSchrott(CCRandom.GetRandomInt(5, 6), this, this.Position));
                    teile.Add(new CCMelonSchrott(6, this, this.Position));
                };


            if (kind == ExplosionKind.OnBottom || kind == ExplosionKind.Auto)
            {
                // The thresholds are strict. An absolute vertical speed of 25 gives exp3, 18 gives
                // exp2, exactly 22 still gives exp2, and 10 gives exp1.
                var velo = System.Math.Abs(Body.LinearVelocity.y);

                if (velo > 22)
                    exp3();
                else if (velo > 15)
                    exp2();
                else
                    exp1();
            }
            else
            {
                switch (kind)
                {
                    case ExplosionKind.Small:
                        exp1();
                        break;
                    case ExplosionKind.Medium:
                        exp2();
                        break;
                    case ExplosionKind.Large:
                        exp3();
                        break;
                }
            }


            // Pieces are collected first and then handed to Movables together.
            foreach (var teil in teile)
                LM.I.Level.Movables.Add(teil);
        }
    }


    /// <summary>
    /// One melon fragment. nr picks both its sprite frame Wassermelone-nr and its collision
    /// outline. Pieces 1 and 2 have the largest outlines, and 5 and 6 the smallest.
    /// </summary>
    public class CCMelonSchrott : ItemFun, IInteractWithRampe
    {
        static CCSpriteFrame GetFrame(int nr)
        {
            return GameAssets.GetItem("Wassermelone-" + nr);
        }

        /// <summary>
        /// Motion copied from the parent at construction and applied when OnCreateBody makes this
        /// piece's body.
        /// </summary>
        readonly int nr;
        readonly float angle;
        readonly b2Vec2 linearVelocity;
        readonly float angularVelocity;

        /// <summary>
        /// Ensures that only the first separation from the ramp can drop a CCMiniMelonStuck.
        /// </summary>
        bool scherbeBereitsGeneriert; 
        /// <summary>
        /// Creation time; a piece must be more than two seconds old before it can burst again.
        /// </summary>
        readonly DateTime lifeTime;
        DateTime lastContactTime;

        public CCMelonSchrott(int nr, ItemFun parent, CCPoint myPosition)
            : base(GetFrame(nr), parent.MyRefScale)
        {
            this.lifeTime = DateTime.UtcNow;
            BlendFunc = CCBlendFunc.NonPremultiplied;
            this.nr = nr;

            // The parent's Body must exist here. Its velocity, spin and angle are captured now,
            // because this piece's own body is created later.
            this.linearVelocity = parent.Body.LinearVelocity;
            this.angularVelocity = parent.Body.AngularVelocity;

            this.angle = parent.Body.Angle;

            this.Position = myPosition;
            this.Opacity = parent.Opacity;


            FadeOut(20, 20);

            // Pieces 5 and 6 stretch each axis independently to 0.7 to 1.9 times the parent scale,
            // and 3 and 4 vary less. Pieces 1 and 2 keep the base scale.
            if (nr == 5 || nr == 6)
            {
                ScaleX = parent.MyRefScale * CCRandom.GetRandomFloat(0.7f, 1.9f);
                ScaleY = parent.MyRefScale * CCRandom.GetRandomFloat(0.7f, 1.9f);
            }
            else if (nr == 3 || nr == 4)
            {
                ScaleX = parent.MyRefScale * CCRandom.GetRandomFloat(0.8f, 1.2f);
                ScaleY = parent.MyRefScale * CCRandom.GetRandomFloat(0.8f, 1.3f);
            }
        }

        protected override void OnCreateBody(b2World world)
        {
            b2BodyDef bd = new b2BodyDef();
            bd.type = b2BodyType.b2_dynamicBody;
            bd.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
            
            // Fragments start 30 percent faster than the parent, so a vertical speed of -10
            // becomes -13.
            bd.linearVelocity = this.linearVelocity * 1.3f;
            bd.angularVelocity = angularVelocity * 1.3f;
            bd.angle = angle;

            Body = world.CreateBody(bd);
            if (Body == null)
            {
                Debug.WriteLine("Cannot create body for Item (Melon)");
                Parent.RemoveChild(this);
            }
            else
            {
                b2PolygonShape shape = new b2PolygonShape();

                // The outline is chosen by nr, and pieces 5 and 6 share one small six-vertex
                // outline.
                if (nr == 1)
                {
                    shape.Set(new b2Vec2[] { 
                        new b2Vec2(0.24f, 0.50f),
                        new b2Vec2(-0.12f, 0.44f),
                        new b2Vec2(-0.34f, 0.32f),
                        new b2Vec2(-0.50f, 0.12f),
                        new b2Vec2(-0.48f, -0.16f),
                        new b2Vec2(-0.32f, -0.36f),
                        new b2Vec2(-0.06f, -0.48f),
                        new b2Vec2(0.22f, -0.50f),
                        new b2Vec2(0.40f, -0.26f),
                        new b2Vec2(0.44f, -0.08f),
                        new b2Vec2(0.38f, 0.30f),
                    }, 11);
                }
                else if (nr == 2)
                {
                    shape.Set(new b2Vec2[] { 
                        new b2Vec2(0.04f, 0.46f),
                        new b2Vec2(-0.34f, 0.46f),
                        new b2Vec2(-0.44f, 0.32f),
                        new b2Vec2(-0.44f, -0.22f),
                        new b2Vec2(-0.30f, -0.48f),
                        new b2Vec2(0.20f, -0.44f),
                        new b2Vec2(0.38f, -0.28f),
                        new b2Vec2(0.44f, -0.06f),
                        new b2Vec2(0.42f, 0.14f),
                        new b2Vec2(0.30f, 0.30f)
                    }, 10);
                }
                else if (nr == 3)
                {

                    shape.Set(new b2Vec2[] { 
                        new b2Vec2(0.14f, 0.16f),
                        new b2Vec2(-0.08f, 0.22f),
                        new b2Vec2(-0.30f, 0.22f),
                        new b2Vec2(-0.38f, -0.14f),
                        new b2Vec2(-0.40f, -0.04f),
                        new b2Vec2(-0.34f, -0.16f),
                        new b2Vec2(-0.06f, -0.22f),
                        new b2Vec2(0.30f, -0.22f),
                        new b2Vec2(0.38f, -0.12f),
                        new b2Vec2(0.34f, 0.02f)
                    }, 10);

                }
                else if (nr == 4)
                {
                    shape.Set(new b2Vec2[] { 
                        new b2Vec2(0.00f, 0.22f),
                        new b2Vec2(-0.24f, 0.16f),
                        new b2Vec2(-0.34f, 0.06f),
                        new b2Vec2(-0.36f, -0.14f),
                        new b2Vec2(-0.22f, -0.24f),
                        new b2Vec2(-0.00f, -0.22f),
                        new b2Vec2(0.18f, -0.14f),
                        new b2Vec2(0.32f, -0.04f),
                        new b2Vec2(0.38f, 0.12f),
                        new b2Vec2(0.30f, 0.22f)
                    }, 10);
                }
                else if (nr == 5 || nr == 6)
                {
                    shape.Set(new b2Vec2[] { 
                        new b2Vec2(0.08f, 0.10f),
                        new b2Vec2(-0.08f, 0.08f),
                        new b2Vec2(-0.16f, 0.00f),
                        new b2Vec2(-0.08f, -0.08f),
                        new b2Vec2(0.06f, -0.06f),
                        new b2Vec2(0.14f, -0.00f)
                    }, 6);

                }

                b2FixtureDef fd = new b2FixtureDef();
                fd.shape = shape;

                fd.density = 0.25f;
                fd.friction = 0.7f;
                fd.restitution = 0.4f;

                // The collision mask matches the whole melon's until DisableContact narrows it.
                fd.filter.categoryBits = (ushort)Category.Schrott;
                fd.filter.maskBits = (ushort)(Category.Grenze | Category.Boden |
                                            Category.Rampe | Category.Protagonist |
                                            Category.Item | Category.Schrott);

                // Pieces 5 and 6 override friction and restitution, so they slide more and bounce
                // higher.
                if (nr > 4)
                {
                    fd.friction = 0.4f;
                    fd.restitution = 0.7f;
                }

                Body.CreateFixture(fd);
            }
        }

        public override void Collected()
        {
        }

        public override void NotCollected()
        {
        }

        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            // The first ground contact restarts the fade with FadeOut(3, 5) and drops collisions
            // with the ramp, protagonist and items. Later ground contacts skip this block.
            if (!HatteBodenKontakt)
            {

                if (otherFixture.Is(Category.Boden))
                {
                    HatteBodenKontakt = true;
                    FadeOut(3, 5);
                    DisableContact();
                }


            }



            // The burst check still runs after the ground block, so a large piece that hits the
            // ground hard can burst on that same contact.
            var velo = System.Math.Abs(Body.LinearVelocity.y);
            
            // Only pieces 1 and 2 burst again, and only when the absolute vertical speed is above
            // 10 and the piece is over two seconds old. Piece 2 hitting at vy -12 after three
            // seconds splits into 3, 4 and small bits, while the same hit after one second only
            // plays a sound.
            if (nr < 3 && velo > 10 && (DateTime.UtcNow - lifeTime) > TimeSpan.FromSeconds(2 ))
            {
                var liste = new List<CCMelonSchrott>();
                liste.Add(new CCMelonSchrott(3, this, this.Position));
                liste.Add(new CCMelonSchrott(4, this, this.Position));
                liste.Add(new CCMelonSchrott(CCRandom.GetRandomInt(5, 6), this, this.Position));
                if (CCRandom.GetRandomInt(0, 1) == 0)
                    liste.Add(new CCMelonSchrott(CCRandom.GetRandomInt(5, 6), this, this.Position));
                foreach (var teil in liste)
                    LM.I.Level.Movables.Add(teil);
                CreateExplosionSplitter(this.Position);
                Body.SetActive(false);
                ReadyForDestroy = true;
                OsSound.PlaySound("MelonExplode", 0);
            }
            else
            {
                PlayDamageSound();
            }
        }

        public override void OnEndContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            // The flag is set on the first separation from the ramp even when no bit is dropped,
            // so a piece never drops one later.
            if (!scherbeBereitsGeneriert &&
                otherFixture.Is(Category.Rampe))
            {
                scherbeBereitsGeneriert = true;

                // Only pieces 1 to 3 drop a bit, and never on a reactive ramp.
                if (nr < 4 && LM.I.Level.Rampe.Mode != RampeMode.Reaktiv)
                {
                    GenerateScherbenForRampe();
                }
            }


            var geschwX = System.Math.Abs(Body.LinearVelocity.x);
            var geschwY = System.Math.Abs(Body.LinearVelocity.y);

            // Any separation faster than 1 horizontally or 2 vertically adds a small splatter.
            if (geschwX > 1.0f || geschwY > 2.0f)
            {
                CreateContactSplitter(this.Position);
            }

            lastContactTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Pieces 1 and 2 play MelonTouch and the others bang 16 or 17, each only on contacts
        /// picked by CCRandom.
        /// </summary>
        private void PlayDamageSound()
        {
            if (nr < 3)
            {
                if (CCRandom.GetRandomInt(0, 3) == 0)
                    OsSound.PlaySound("MelonTouch", 400);
            }
            else
            {
                if (CCRandom.GetRandomInt(0, 4) == 0)
                    GameSound.PlayBang(CCRandom.GetRandomInt(16, 17), true);
            }
        }

        /// <summary>
        /// Keeps category Schrott but collides only with boundaries, ground and other Schrott. Only
        /// the head of FixtureList is changed, and that is the single fixture OnCreateBody makes.
        /// </summary>
        private void DisableContact()
        {
            Body.FixtureList.SetFilterData(new b2Filter(
                (ushort)(Category.Schrott),
                (ushort)(Category.Grenze | Category.Boden | Category.Schrott),
                0));
        }

        /// <summary>
        /// Kicks the piece with a random impulse, x in -2.2..2.5 and y in 0.6..1, at its centre of
        /// mass, then stops it touching the ramp again. Any exception, such as one from a missing
        /// Body, is swallowed.
        /// </summary>
        public void DoReaktOnReaktiveRampe()
        {
            try
            {
                float rndX = CCRandom.GetRandomFloat(-2.2f, 2.5f);
                float rndY = CCRandom.GetRandomFloat(0.6f, 1f);
                Body.ApplyLinearImpulse(new b2Vec2(rndX, rndY), Body.WorldCenter);
                DisableContact();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Drops a CCMiniMelonStuck whose frame comes from GetRandomInt(5, 6), scaled randomly, at
        /// z 499 in the grandparent node. Its physics body is added through ScheduleOnce because
        /// this runs inside a contact callback, when Box2D does not allow bodies to be created.
        /// Failures are swallowed.
        /// </summary>
        private void GenerateScherbenForRampe()
        {
            try
            {
                var glas = new CCMiniMelonStuck(GameAssets.GetItem("Wassermelone-" + CCRandom.GetRandomInt(5, 6)));
                glas.Position = Position;
                glas.Scale = CCPhysicsSprite.WRS(CCRandom.GetRandomFloat(0.6f, 1f));
                Parent.Parent.AddChild(glas, 499);
                ScheduleOnce(t =>
                {
                    glas.AddToWorld(World);
                }, 0);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A smaller version of the melon's burst, with 18 particles and a shorter life, used when
        /// a piece bursts again.
        /// </summary>
        public static void CreateExplosionSplitter(CCPoint position)
        {
            var partSys = new CCParticleExplosion(position);

            partSys.TotalParticles = 18;

            partSys.StartColor = new CCColor4F(224, 253, 255, 255);
            partSys.EndColor = new CCColor4F(224, 253, 255, 255);
            partSys.StartSize = 2f;
            partSys.EndSize = 5f;
            partSys.Life = 0.03f;
            partSys.Speed = 260;

            var frame = GameAssets.GetItem("Wassermelone-6");
            
            partSys.Texture = frame.Texture;
            partSys.TextureRect = frame.TextureRectInPixels;


            partSys.Scale = 0.8f;

            partSys.BlendFunc = CCBlendFunc.AlphaBlend;

            partSys.AutoRemoveOnFinish = true;

           if (CCFenster.WinExplBatch != null)
               CCFenster.WinExplBatch.AddChild(partSys);
        }

        /// <summary>
        /// An eight-particle flower splatter. Duration 0.1 ends the emission quickly, and
        /// AutoRemoveOnFinish then removes it.
        /// </summary>
        public static void CreateContactSplitter(CCPoint position)
        {
            var partSys = new CCParticleFlower(position);

            partSys.TotalParticles = 8;

            partSys.StartColor = new CCColor4F(224, 253, 255, 255);
            partSys.EndColor = new CCColor4F(224, 253, 255, 255);
            partSys.StartSize = 2f;
            partSys.EndSize = 4f;
            partSys.Life = 0.05f;
            partSys.Speed = 50;

            var frame = GameAssets.GetItem("Wassermelone-6");
            partSys.Texture = frame.Texture;
            partSys.TextureRect = frame.TextureRectInPixels;

            partSys.Scale = 0.8f;

            partSys.BlendFunc = CCBlendFunc.AlphaBlend;

            partSys.Duration = 0.1f;

            partSys.AutoRemoveOnFinish = true;

            if (CCFenster.WinExplBatch != null)
                CCFenster.WinExplBatch.AddChild(partSys);
        }
    }

    /// <summary>
    /// The bit left on a ramp; it behaves as a CCMiniGlas but uses melon particles and its own
    /// sound.
    /// </summary>
    public class CCMiniMelonStuck : CCMiniGlas
    {
        public CCMiniMelonStuck(CCSpriteFrame frame)
            : base(frame)
        {
        }

        /// <summary>
        /// The base handling runs first. When the protagonist separates from the bit, a
        /// seven-particle burst is added.
        /// </summary>
        public override void OnEndContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            base.OnEndContact(myFixture, otherFixture, contact);

            if (otherFixture.Is(Category.Protagonist))
            {
                var partSys = new CCParticleExplosion(this.Position);

                partSys.TotalParticles = 7;

                partSys.StartColor = new CCColor4F(224, 253, 255, 255);
                partSys.EndColor = new CCColor4F(224, 253, 255, 255);
                partSys.StartSize = 2f;
                partSys.EndSize = 4f;
                partSys.Life = 0.02f;
                partSys.Speed = 160;

                var frame = GameAssets.GetItem("Wassermelone-6");
                partSys.Texture = frame.Texture;
                partSys.TextureRect = frame.TextureRectInPixels;

                partSys.Scale = 0.6f;

                partSys.BlendFunc = CCBlendFunc.AlphaBlend;

                partSys.AutoRemoveOnFinish = true;

                if (CCFenster.WinExplBatch != null)
                    CCFenster.WinExplBatch.AddChild(partSys);
            }
        }

        /// <summary>
        /// Bang 15 replaces the base contact sound.
        /// </summary>
        protected override void PlayContactSound()
        {
            GameSound.PlayBang(15, false);
        }
    }
}
