/*
 * Models a breakable stove as a Box2D body with four part sprites welded onto it, reacting to
 * ground, ramp and protagonist contacts. AddedToScene registers the parts under string keys, and
 * OnCreateBody builds the main box and then welds each part by that key, so the parts must be
 * added before the body is built. A first ramp hit, or a landing after at most one ramp contact,
 * damages the stove: the plate and both lids are unwelded and kicked, and the strip is first
 * rehung on a revolute joint and dropped later. A hard landing, or a further hit on a reactive
 * ramp, destroys it: three scrap pieces are welded in and released, a grate is spawned, and bonus
 * items follow. Nested part classes each build their own small body and fade and re-filter after
 * ground contacts.
 */
using System;
using Box2D.Common;
using Box2D.Dynamics.Joints;
using CocosSharp;
using Box2D.Dynamics;
using Box2D.Collision.Shapes;

namespace FireFire
{
    /// <summary>
    /// IsDamaged and IsDestroyed gate OnDamage and OnDestroyHerd, so each of those runs its effects
    /// at most once per stove.
    /// </summary>
    public class ItemHerd : ItemDestroyable, IInteractWithRampe
    {
        /// <summary>
        /// Passes the optional bonus items straight to the base, together with the stove's own
        /// asset.
        /// </summary>
        public ItemHerd(params object[] bonusItems)
            : base(GameAssets.GetItem("Herd"), bonusItems)
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // These keys are reused by CreateWeldJoint, jointedSprites and RemoveJoints below, so
            // the strings have to match exactly.
            AddSpriteToMe("Platte", new ItemHerdPlatte(this), 2);
            AddSpriteToMe("ElektroLeiste", new ItemHerdLeiste(this), 3);
            AddSpriteToMe("Deckel", new ItemHerdDeckel(this), 2);
            AddSpriteToMe("UnterDeckel", new ItemHerdUnterDeckel(this), 1);
        }

        protected override void OnCreateBody(b2World world)
        {
            var bodyDef = new b2BodyDef();

            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position.Set(PtM(Position.X), PtM(Position.Y));
            // Random start motion: horizontal speed in [-1.8, 1.8], vertical in [0, 3.8], so it
            // never starts moving downward, plus a slight spin.
            bodyDef.linearVelocity.Set(CCRandom.GetRandomFloat(-1.8f, 1.8f), CCRandom.GetRandomFloat(0f, 3.8f));
            bodyDef.angularVelocity = CCRandom.GetRandomFloat(-0.5f, 0.5f);

            Body = world.CreateBody(bodyDef);

            var gegenstandShape = new b2PolygonShape();
            // SetAsBox takes half extents, so the stove body is 1.6 by 1.9 world units.
            gegenstandShape.SetAsBox(0.8f, 0.95f);
            var fix = new b2FixtureDef();
            fix.shape = gegenstandShape;
            fix.density = 0.5f;
            fix.friction = 0.8f;
            fix.restitution = 0.25f;

            fix.filter.categoryBits = (ushort)Category.Schrott;
            // Schrott is not in the mask, so the stove does not collide with its own parts, which
            // are all Schrott.
            fix.filter.maskBits = (ushort)(Category.Boden | Category.Protagonist | Category.Grenze |
                                            Category.Rampe | Category.Tool);

            Body.CreateFixture(fix);

            // Needs both the body created above and the keys registered in AddedToScene.
            CreateWeldJoint("Platte", 0f, -0.945f);
            CreateWeldJoint("ElektroLeiste", 0.275f, -0.660f);
            CreateWeldJoint("Deckel", 0.275f, 0.030f);
            CreateWeldJoint("UnterDeckel", 0.275f, 0.8f);

            ReadyToShow();
        }

        protected override void OnContacted(b2Fixture otherFixture)
        {
            PlayBangTimed(12, 200);
        }

        protected override void OnBodenContacted()
        {
            // With zero or one ramp contact, any landing damages the stove, drops the strip and
            // fades it out. With more ramp contacts the landing speed decides: a velocity of (4,
            // -8) has |vy| = 8 > 7 and destroys it, while (4, -6) only fades it.
            if (RampenContacts <= 1)
            {
                OnDamage();
                DropElektroLeiste();

                // Keeps the Schrott category and leaves only Grenze and Boden in the second
                // argument, matching how the fixture filter was set up in OnCreateBody.
                Refilter(Category.Schrott, Category.Grenze | Category.Boden);
                FadeOut(2f, 10);
            }
            else
            {
                var vex = Math.Abs(Body.LinearVelocity.x);
                var vey = Math.Abs(Body.LinearVelocity.y);
                if (vex > 5f || vey > 7f)
                {
                    // Passing true makes the scrap pieces ignore the ramp and always get kicked
                    // once they are released.
                    OnDestroyHerd(true);
                }
                else
                {
                    Refilter(Category.Schrott, Category.Grenze | Category.Boden);
                    FadeOut(2f, 10);
                }
            }
        }

        protected override void OnRampeContacted(CCRampe rampe)
        {
            // The first ramp hit rehangs the strip on a hinge, detaches the other three parts, and
            // lets the strip fall off 0.3 to 2 seconds later.
            if (IsDamaged == false)
            {
                ReJoinElektroLeiste();
                OnDamage();

                ScheduleOnce(t =>
                {
                    DropElektroLeiste();
                }, CCRandom.GetRandomFloat(0.3f, 2f));

                LM.I.AddPunkte(250, this, true);
            }
            else if (LM.I.Level.Rampe.Mode == RampeMode.Reaktiv && RampenContacts > 0)
            {
                // Reached only on an already damaged stove in Reaktiv mode with at least one ramp
                // contact counted; any other ramp hit on a damaged stove does nothing.
                OnDestroyHerd();
                LM.I.AddPunkte(750, this, true);
            }
        }

        protected override void OnProtagonistContacted(CCProtagonist hero, float speed)
        {
            // Only a protagonist contact faster than 10 turns the strip's weld into a hinge.
            if (speed > 10f)
            {
                ReJoinElektroLeiste();
            }
        }

        private void ReJoinElektroLeiste()
        {
            // Acts only while the stored joint for the strip is still a weld joint.
            if (joints.ContainsKey("ElektroLeiste") && joints["ElektroLeiste"] is b2WeldJoint)
            {
                // Joint changes go through ScheduleOnce with zero delay, so they run on a later
                // scheduler tick rather than inside the current call; Box2D does not allow joints
                // to be created or destroyed while the world is stepping.
                ScheduleOnce(t =>
                {
                    var jointDef = new b2RevoluteJointDef();

                    // The first anchor pair is used when the draw returns 0, otherwise the second,
                    // which changes where the strip hangs from the stove.
                    if (CCRandom.GetRandomInt(0, 1) == 0)
                    {
                        jointDef.localAnchorA.Set(-0.75f, 0.83f);
                        jointDef.localAnchorB.Set(-0.5f, 0.2f);
                    }
                    else
                    {
                        jointDef.localAnchorA.Set(0.3f, 0.54f);
                        jointDef.localAnchorB.Set(0.46f, -0.2f);
                    }

                    // The hinged strip and the stove do not collide with each other across the
                    // joint.
                    jointDef.CollideConnected = false;
                    RejoinJoint("ElektroLeiste", jointDef);
                }, 0);
            }
        }

        private void DropElektroLeiste()
        {
            try
            {
                // Does nothing if the strip key is absent; the lookup, the joint removal and the
                // kick all run on the next tick.
                if (jointedSprites.ContainsKey("ElektroLeiste"))
                {
                    ScheduleOnce(t =>
                        {
                            var leiste = jointedSprites["ElektroLeiste"] as IInteractWithRampe;
                            RemoveJoints("ElektroLeiste");
                            // The strip is read before RemoveJoints and then given the default
                            // part kick from ItemHerdTeil.
                            leiste.DoReaktOnReaktiveRampe();
                        }, 0);
                }
            }
            catch
            {
            }
        }

        private void OnDamage()
        {
            try
            {
                // IsDamaged is set right after scheduling, not inside the callback, so a second
                // call before the tick runs cannot schedule the detachment again.
                if (!IsDamaged)
                {
                    GameSound.PlayBang(8, false);

                    ScheduleOnce(t =>
                        {
                            // The parts are read before their joints are removed and are kicked
                            // only after they are free.
                            var platte = jointedSprites["Platte"] as IInteractWithRampe;
                            var deckel = jointedSprites["Deckel"] as IInteractWithRampe;
                            var unterdeckel = jointedSprites["UnterDeckel"] as IInteractWithRampe;

                            RemoveJoints("Platte", "Deckel", "UnterDeckel");

                            platte.DoReaktOnReaktiveRampe();
                            deckel.DoReaktOnReaktiveRampe();
                            unterdeckel.DoReaktOnReaktiveRampe();
                            ShowGlasSplitter();
                        }, 0);
                    IsDamaged = true;
                }
            }
            catch
            {
            }
        }
        private void OnDestroyHerd(bool onGround = false)
        {
            try
            {
                // Setting IsDestroyed first makes any later call skip the whole sequence.
                if (!IsDestroyed)
                {
                    IsDestroyed = true;
                    GameSound.PlayBang(8, false);

                    // The numbers are half-heights of the scrap bodies; only 0.54 is above 0.5, so
                    // only the middle piece counts as the large one.
                    AddSpriteToMe("Oben", new HerdSchrott("Herd-Schrott-1", 0.21f, onGround), 3);
                    AddSpriteToMe("Mitte", new HerdSchrott("Herd-Schrott-2", 0.54f, onGround), 2);
                    AddSpriteToMe("Unten", new HerdSchrott("Herd-Schrott-3", 0.23f, onGround), 1);

                    // Staged over ticks: weld the scrap now, release it 0.05 s later with
                    // splinters and a grate, and after another 0.05 s mark the stove ready for
                    // destroy, kick the scrap and spawn bonus items.
                    ScheduleOnce(t =>
                    {
                        CreateWeldJoint("Oben", 0, -0.8f);
                        CreateWeldJoint("Mitte", 0, 0);
                        CreateWeldJoint("Unten", 0, 0.8f);

                        ScheduleOnce(t2 =>
                        {
                            var os = jointedSprites["Oben"] as IInteractWithRampe;
                            var ms = jointedSprites["Mitte"] as IInteractWithRampe;
                            var us = jointedSprites["Unten"] as IInteractWithRampe;

                            ReadyToShow();

                            RemoveJoints("Oben", "Mitte", "Unten");
                            ShowGlasSplitter();

                            // The grate gets no parent, so it keeps its own opacity; it starts at
                            // the stove's position and is added to the level's movables.
                            var rost = new ItemRost(null);
                            rost.Position = Position;
                            rost.Visible = true;
                            LM.I.Level.Movables.Add(rost);

                            ScheduleOnce(t3 =>
                            {
                                ReadyForDestroy = true;

                                // Scrap is kicked only after a ground impact or on a reactive
                                // ramp; otherwise it just falls.
                                if (onGround || LM.I.Level.Rampe.Mode == RampeMode.Reaktiv)
                                {
                                    os.DoReaktOnReaktiveRampe();
                                    ms.DoReaktOnReaktiveRampe();
                                    us.DoReaktOnReaktiveRampe();
                                }
                                GenerateBonusItemsAfterDestroy();

                            }, 0.05f);

                        }, 0.05f);

                    }, 0);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pushes the stove straight up with an impulse of 8 to 18 and no horizontal part, applied
        /// 0.05 s later.
        /// </summary>
        public virtual void DoReaktOnReaktiveRampe()
        {
            try
            {
                var impulseX = 0;
                var impulseY = CCRandom.GetRandomFloat(8f, 18f);

                ScheduleOnce(t =>
                {
                    Body.ApplyLinearImpulse(new b2Vec2(impulseX, impulseY), Body.WorldCenter);
                }, 0.05f);
            }
            catch
            {
            }
                    }

        #region Teile von ItemHerd
        /// <summary>
        /// Base for the detachable parts: hidden at first, copy the stove's opacity, and count down
        /// ground or ramp contacts before re-filtering.
        /// </summary>
        private abstract class ItemHerdTeil : CCFadebleSprite, IInteractWithRampe
        {
            /// <summary>
            /// How many ground or ramp contacts a part takes before its mask changes: 1 by default,
            /// 2 for the strip, the lid and the grate.
            /// </summary>
            protected int bodenKontaktLimit;
            private readonly ItemHerd parent;

            public ItemHerdTeil(ItemHerd parent, string name)
                : base(GameAssets.GetItem(name))
            {
                Visible = false;
                bodenKontaktLimit = 1;

                // A null parent is accepted, as the grate uses; opacity is then not copied.
                if (parent != null)
                {
                    this.parent = parent;
                    Opacity = parent.Opacity;
                }
            }

            public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
            {
                // Each ground or ramp contact lowers the count and restarts the fade. With limit
                // 2, the first contact leaves 1, the second reaches 0 and re-filters. Later
                // contacts drive it negative, so the re-filter happens only once.
                if (otherFixture.Is(Category.Boden) || otherFixture.Is(Category.Rampe))
                {
                    bodenKontaktLimit--;
                    FadeOut(3f, 10);

                    if (bodenKontaktLimit == 0)
                    {
                        Refilter(Category.Schrott, Category.Protagonist);
                    }
                }

                // A bang plays on every contact, whatever the other fixture is.
                int nummer = CCRandom.GetRandomInt(9, 10);
                GameSound.PlayBang(nummer);
            }

            /// <summary>
            /// Default kick: a small random sideways impulse, a lift of 0.6 to 1.6, and a slight
            /// spin.
            /// </summary>
            public virtual void DoReaktOnReaktiveRampe()
            {
                try
                {
                    var impulseX = CCRandom.GetRandomFloat(-1.8f, 1.8f);
                    var impulseY = CCRandom.GetRandomFloat(0.6f, 1.6f);

                    Body.AngularVelocity = CCRandom.GetRandomFloat(0.05f, 0.5f);
                    Body.ApplyLinearImpulse(new b2Vec2(impulseX, impulseY), Body.WorldCenter);
                }
                catch
                {
                }
            }
        }
        private class ItemHerdPlatte : ItemHerdTeil
        {
            public ItemHerdPlatte(ItemHerd parent)
                : base(parent, "Herd-0")
            {
            }

            protected override void OnCreateBody(b2World world)
            {
                var bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position.Set(PtM(Position.X), PtM(Position.Y));
                Body = world.CreateBody(bodyDef);

                var shape = new b2PolygonShape();
                // Half extents 0.55 by 0.14 give a flat 1.1 by 0.28 plate.
                shape.SetAsBox(0.55f, 0.14f);
                var fix = new b2FixtureDef();
                fix.shape = shape;
                fix.density = 0.6f;
                fix.friction = 0.5f;
                fix.restitution = 0.4f;

                fix.filter.categoryBits = (ushort)Category.Schrott;
                fix.filter.maskBits = (ushort)(Category.Boden | Category.Rampe | Category.Grenze |
                                                Category.Protagonist);

                Body.CreateFixture(fix);
            }
        }
        private class ItemHerdLeiste : ItemHerdTeil
        {
            public ItemHerdLeiste(ItemHerd parent)
                : base(parent, "Herd-1")
            {
                // The strip re-filters only on its second ground or ramp contact.
                bodenKontaktLimit = 2;
            }

            protected override void OnCreateBody(b2World world)
            {
                var bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position.Set(PtM(Position.X), PtM(Position.Y));
                Body = world.CreateBody(bodyDef);

                var shape = new b2PolygonShape();
                shape.SetAsBox(0.55f, 0.16f);
                var fix = new b2FixtureDef();
                fix.shape = shape;
                fix.density = 0.2f;
                fix.friction = 0.3f;
                fix.restitution = 0.5f;

                fix.filter.categoryBits = (ushort)Category.Schrott;
                fix.filter.maskBits = (ushort)(Category.Boden | Category.Rampe | Category.Grenze |
                                                Category.Protagonist);

                Body.CreateFixture(fix);
            }
        }
        private class ItemHerdDeckel : ItemHerdTeil
        {
            public ItemHerdDeckel(ItemHerd parent)
                : base(parent, "Herd-2")
            {
                bodenKontaktLimit = 2;
            }

            protected override void OnCreateBody(b2World world)
            {
                var bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position.Set(PtM(Position.X), PtM(Position.Y));
                Body = world.CreateBody(bodyDef);

                var shape = new b2PolygonShape();
                shape.SetAsBox(0.46f, 0.40f);
                var fix = new b2FixtureDef();
                fix.shape = shape;
                fix.density = 0.2f;
                fix.friction = 0.4f;
                fix.restitution = 0.3f;

                fix.filter.categoryBits = (ushort)Category.Schrott;
                fix.filter.maskBits = (ushort)(Category.Boden | Category.Rampe | Category.Grenze |
                                                Category.Protagonist);

                Body.CreateFixture(fix);
            }

            /// <summary>
            /// The lid gets more lift (up to 3.5) and a much faster spin (2 to 14) than the default
            /// kick.
            /// </summary>
            public override void DoReaktOnReaktiveRampe()
            {
                try
                {
                    var impulseX = CCRandom.GetRandomFloat(-1.8f, 1.8f);
                    var impulseY = CCRandom.GetRandomFloat(0.6f, 3.5f);

                    Body.AngularVelocity = CCRandom.GetRandomFloat(2f, 14f);
                    Body.ApplyLinearImpulse(new b2Vec2(impulseX, impulseY), Body.WorldCenter);
                }
                catch
                {
                }
            }
        }
        private class ItemHerdUnterDeckel : ItemHerdTeil
        {
            public ItemHerdUnterDeckel(ItemHerd parent)
                : base(parent, "Herd-3")
            {
            }

            protected override void OnCreateBody(b2World world)
            {
                var bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position.Set(PtM(Position.X), PtM(Position.Y));
                Body = world.CreateBody(bodyDef);

                var shape = new b2PolygonShape();
                shape.SetAsBox(0.46f, 0.15f);
                var fix = new b2FixtureDef();
                fix.shape = shape;
                fix.density = 0.2f;
                fix.friction = 0.4f;
                fix.restitution = 0.3f;

                fix.filter.categoryBits = (ushort)Category.Schrott;
                // The lower lid is the only part whose mask also includes Tool.
                fix.filter.maskBits = (ushort)(Category.Boden | Category.Rampe | Category.Grenze |
                                                    Category.Protagonist | Category.Tool);

                Body.CreateFixture(fix);
            }
        }

        private class ItemRost : ItemHerdTeil
        {
            public ItemRost(ItemHerd parent)
                : base(parent, "Herd-Schrott-4")
            {
                bodenKontaktLimit = 2;
            }

            protected override void OnCreateBody(b2World world)
            {
            var bodyDef = new b2BodyDef();
            bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position.Set(PtM(Position.X), PtM(Position.Y));
                // The grate is thrown upward at 10 to 20 with some sideways speed and strong spin,
                // all drawn with CCRandom.Next.
                bodyDef.linearVelocity.Set(CCRandom.Next(-4, 4), CCRandom.Next(10, 20));
                bodyDef.angularVelocity = CCRandom.Next(-20, 20);
            Body = world.CreateBody(bodyDef);

            var shape = new b2PolygonShape();
            shape.SetAsBox(0.46f, 0.4f);
            var fix = new b2FixtureDef();
            fix.shape = shape;
                fix.density = 0.15f;
                fix.friction = 0.2f;
                fix.restitution = 0.4f;

                fix.filter.categoryBits = (ushort)Category.Schrott;
                fix.filter.maskBits = (ushort)(Category.Boden | Category.Rampe | Category.Grenze |
                                                Category.Protagonist);
            Body.CreateFixture(fix);
        }
        }
        /// <summary>
        /// Scrap from a destroyed stove: not an ItemHerdTeil, it fades 10 seconds after creation
        /// even without contacts.
        /// </summary>
        private class HerdSchrott : CCFadebleSprite, IInteractWithRampe
        {
            public HerdSchrott(string picName, float bodyHeight, bool onBoden)
                : base(GameAssets.GetItem(picName))
            {
                Visible = false;
                bodyheight = bodyHeight;
                CreatedDurchBodenAufschlag = onBoden;

                // Starts a 5 second fade 10 seconds after construction.
                ScheduleOnce(t =>
                    {
                        FadeOut(5);
                    }, 10);
            }

            protected override void OnCreateBody(b2World world)
            {
                var bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position.Set(PtM(Position.X), PtM(Position.Y));
                Body = world.CreateBody(bodyDef);

                var shape = new b2PolygonShape();
                shape.SetAsBox(0.7f, bodyheight);
                var fix = new b2FixtureDef();
                fix.shape = shape;
                fix.density = 0.35f;
                fix.friction = 0.5f;
                fix.restitution = 0.2f;

                fix.filter.categoryBits = (ushort)Category.Schrott;

                fix.filter.maskBits = (ushort)(Category.Boden | Category.Protagonist | Category.Grenze |
                                                Category.Rampe | Category.Tool);

                // Rampe was set in the mask just above, so the XOR clears it and scrap from a
                // ground impact passes through the ramp.
                if (CreatedDurchBodenAufschlag)
                {
                    fix.filter.maskBits ^= (ushort)Category.Rampe;
                }

                Body.CreateFixture(fix);
            }

            public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
            {
                // Only the first ground contact fades and re-filters a piece.
                if (!HatteBodenKontakt && otherFixture.Is(Category.Boden))
                {
                    HatteBodenKontakt = true;

                    FadeOut(2f, 5);
                    // After landing, the mask adds Schrott and drops Protagonist, Rampe and Tool,
                    // so pieces rest on each other but no longer hit the protagonist.
                    Refilter(Category.Schrott, Category.Boden | Category.Grenze | Category.Schrott);
                }

                // The middle piece plays bang 8 and the others bang 12, after a random wait of 100
                // to 500 ms.
                if (BinIchGrossesMittelTeil)
                    PlayBangTimed(8, CCRandom.GetRandomInt(100, 500));
                else
                    PlayBangTimed(12, CCRandom.GetRandomInt(100, 500));
            }

            public void DoReaktOnReaktiveRampe()
            {
                try
                {
                    // Scrap is pushed only sideways: up to ±5 with spin up to ±30 for the middle
                    // piece, and up to ±3 with spin up to ±25 for the others.
                    if (BinIchGrossesMittelTeil)
                    {
                        var impulseX = CCRandom.GetRandomFloat(-5f, 5f);
                        var impulseY = 0f;

                        Body.ApplyLinearImpulse(new b2Vec2(impulseX, impulseY), Body.WorldCenter);
                        Body.AngularVelocity = CCRandom.GetRandomFloat(-30f, 30f);
                    }
                    else
                    {
                        var impulseX = CCRandom.GetRandomFloat(-3f, 3f);
                        var impulseY = 0f;

                        Body.ApplyLinearImpulse(new b2Vec2(impulseX, impulseY), Body.WorldCenter);
                        Body.AngularVelocity = CCRandom.GetRandomFloat(-25f, 25f);
                    }
                }
                catch
                {
                }
            }

            protected bool HatteBodenKontakt;
            private float bodyheight;
            private bool CreatedDurchBodenAufschlag;

            private bool BinIchGrossesMittelTeil
            {
                get
                {
                    return bodyheight > 0.5f;
                }
            }

            /// <summary>
            /// Static, so one timestamp throttles bangs across all scrap pieces; its default is the
            /// minimum date, so the first call always plays.
            /// </summary>
            private static DateTime lastPlayTime = new DateTime();
            protected void PlayBangTimed(int nr, int waitTime = 50)
            {
                // With waitTime 300 and the last bang 200 ms ago, nothing plays; the timestamp
                // changes only when a sound actually plays.
                if ((DateTime.UtcNow - lastPlayTime) > TimeSpan.FromMilliseconds(waitTime))
                {
                    lastPlayTime = DateTime.UtcNow;
                    GameSound.PlayBang(nr);
                }
            }
        }

        #endregion
    }
}
