/*
 * A falling guitar built from two dynamic bodies, the guitar body and its neck, held together by a
 * weld joint until it breaks. AddedToScene creates the neck sprite, and OnCreateBody welds the
 * guitar body to the neck's body, so the neck must have its body by then. Ramp, ground, fast
 * protagonist and reactive ramp contacts on either part call DestroyGuitar, which removes the
 * joint shortly after, spins both pieces and awards points. The bodenContacted flag is shared by
 * both parts.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Box2D.Collision;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using Box2D.Dynamics.Joints;
using CocosSharp;

namespace FireFire
{
    public class ItemGuitar : CCFadebleSprite, IInteractWithRampe, ISupportFlyingPoints
    {
        public ItemGuitar()
            : base(GameAssets.GetItem("Guitar-1"))
        {
            Scale = WRS(1f);
        }

        /// <summary>
        /// The neck starts at the guitar's position; the weld created in OnCreateBody then holds
        /// the two together.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();
            this.griff = new ItemGuitarGriff(this);
            griff.Position = this.Position;
            LM.I.Level.Movables.Add(griff);
            OsSound.PlaySound("Guitar1");
        }

        protected override void OnCreateBody(b2World world)
        {
            b2BodyDef myBodyDef = new b2BodyDef();
            myBodyDef.type = b2BodyType.b2_dynamicBody;
            myBodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
            // Random launch: horizontal velocity in [-1.8, 1.8], vertical in [0, 3.8], spin in
            // [-5.5, 5.5].
            myBodyDef.linearVelocity.Set(CCRandom.GetRandomFloat(-1.8f, 1.8f), CCRandom.GetRandomFloat(0f, 3.8f));
            myBodyDef.angularVelocity = CCRandom.GetRandomFloat(-5.5f, 5.5f);

            Body = world.CreateBody(myBodyDef);

            b2PolygonShape poly = new b2PolygonShape();
            poly.SetAsBox(0.36f, 0.44f);

            b2FixtureDef myFixtureDef = new b2FixtureDef();
            myFixtureDef.shape = poly;
            myFixtureDef.density = 0.2f;
            myFixtureDef.friction = 0.5f;
            myFixtureDef.restitution = 0.1f;
            myFixtureDef.filter.categoryBits = (ushort)(Category.Schrott);
            // The mask leaves out scrap, so both parts pass through other scrap until a ground
            // contact refilters them.
            myFixtureDef.filter.maskBits = (ushort)(Category.Grenze | Category.Boden | Category.Rampe | Category.Protagonist);
            Body.CreateFixture(myFixtureDef);

            b2WeldJointDef wjd = new b2WeldJointDef();
            wjd.BodyA = Body;
            wjd.BodyB = griff.Body;
            // The neck's local point (0, -1) is the weld anchor, and the welded bodies never
            // collide with each other.
            wjd.localAnchorB.Set(0f, -1f);
            wjd.CollideConnected = false;
            griffJoint = World.CreateJoint(wjd);
        }

        private class ItemGuitarGriff : CCFadebleSprite, IInteractWithRampe
        {
            private readonly ItemGuitar parent;

            public ItemGuitarGriff(ItemGuitar parent)
                : base(GameAssets.GetItem("Guitar-2"))
            {
                Scale = WRS(1f);
                this.parent = parent;
            }

            protected override void OnCreateBody(b2World world)
            {
                b2BodyDef myBodyDef = new b2BodyDef();
                myBodyDef.type = b2BodyType.b2_dynamicBody;
                myBodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));

                Body = world.CreateBody(myBodyDef);

                b2PolygonShape poly = new b2PolygonShape();
                // Half-extents give a thin 0.2 by 1.0 neck; it starts without velocity and is
                // carried by the weld.
                poly.SetAsBox(0.1f, 0.5f);

                b2FixtureDef myFixtureDef = new b2FixtureDef();
                myFixtureDef.shape = poly;
                myFixtureDef.density = 0.1f;
                myFixtureDef.friction = 0.5f;
                myFixtureDef.restitution = 0.1f;
                myFixtureDef.filter.categoryBits = (ushort)(Category.Schrott);
                myFixtureDef.filter.maskBits = (ushort)(Category.Grenze | Category.Boden | Category.Rampe | Category.Protagonist);
                Body.CreateFixture(myFixtureDef);
            }

            public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
            {
                if (otherFixture.Is(Category.Rampe))
                {
                    // A neck hitting a ramp scores 275 like the guitar body, but gets a spin of 1
                    // instead of 5.
                    if (!this.parent.IsDestroyed)
                    {
                        parent.DestroyGuitar(275);
                        Body.AngularVelocity = 1f;
                    }
                }
                else if (otherFixture.Is(Category.Boden))
                {
                    // Uses the parent's flag, so if the guitar body touched ground first, the neck
                    // keeps its original filter. Its new mask keeps only ground and scrap.
                    if (!parent.bodenContacted)
                    {
                        parent.bodenContacted = true;
                        this.Refilter(Category.Schrott, (Category.Boden | Category.Schrott));
                        if (!this.parent.IsDestroyed)
                        {
                            parent.DestroyGuitar();
                        }
                    }
                }
                else
                {
                    // Any other category, a boundary included, lands here; only a protagonist
                    // moving vertically faster than 20, e.g. at -25, breaks the guitar for 750.
                    var sp = otherFixture.Body.UserData as CCProtagonist;
                    if (sp != null)
                    {
                        var speed = Math.Abs(otherFixture.Body.LinearVelocity.y);
                        if (speed > 20.0f)
                        {
                            parent.DestroyGuitar(750);
                        }
                    }
                }

                this.FadeOut(3f, 10);
                GameSound.PlayBang(5, true);
            }

            public void DoReaktOnReaktiveRampe()
            {
                try
                {
                    if (!this.parent.IsDestroyed)
                    {
                        parent.DestroyGuitar();
                    }
                    // A reactive ramp hit on the neck uses the default 0 points, while the guitar
                    // body scores 500.
                    ScheduleOnce(PushOffRampe, 0.05f);
                }
                catch
                {
                }
            }

            void PushOffRampe(float t)
            {
                var xforce = CCRandom.GetRandomFloat(-1.5f, 1.5f);
                var yforce = CCRandom.GetRandomFloat(0.6f, 1.5f);
                this.Body.ApplyLinearImpulse(new b2Vec2(xforce, yforce), Body.WorldCenter);
            }
        }

        public CCPoint PointsPosition
        {
            get
            {
                return this.Position;
            }
        }

        private b2Joint griffJoint;
        private ItemGuitarGriff griff;
        /// <summary>
        /// Public so the nested neck class shares it; once true, later ground contacts of either
        /// part skip the refilter.
        /// </summary>
        public bool bodenContacted = false;

        public bool IsDestroyed
        {
            get {return this.griffJoint == null;}
        }

        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            if (otherFixture.Is(Category.Rampe))
            {
                if (!this.IsDestroyed)
                {
                    DestroyGuitar(275);
                    Body.AngularVelocity = 5f;
                }
                OsSound.PlaySound("Guitar2", 400);
            }
            else if (otherFixture.Is(Category.Boden))
            {
                if (!this.bodenContacted)
                {
                    this.bodenContacted = true;
                    // Unlike the neck, the guitar body keeps boundaries in its new mask but stops
                    // touching ramps and the protagonist.
                    this.Refilter(Category.Schrott, (Category.Grenze | Category.Boden | Category.Schrott));
                    if (!this.IsDestroyed)
                    {
                        DestroyGuitar();
                    }
                }
                OsSound.PlaySound("Guitar2", 400);
            }
            else
            {
                var sp = otherFixture.Body.UserData as CCProtagonist;
                if (sp != null)
                {
                    var speed = Math.Abs(otherFixture.Body.LinearVelocity.y);
                    if (speed > 20.0f)
                    {
                        DestroyGuitar(750);
                    }
                }
                OsSound.PlaySound("Guitar2", 400);
            }

            FadeOut(3f, 10);
        }

        /// <summary>
        /// Box2D forbids destroying joints while it steps, contact callbacks included, so the break
        /// runs 0.05 seconds later. Several contacts in that window can each schedule a callback;
        /// the inner check lets only the first break the joint and score. E.g. a ramp hit schedules
        /// 275, then a fast protagonist hit schedules 750: only 275 is awarded.
        /// </summary>
        private void DestroyGuitar(int punkte = 0)
        {
            try
            {
                if (!this.IsDestroyed)
                {
                    ScheduleOnce(t =>
                    {
                        if (!this.IsDestroyed)
                        {
                            World.DestroyJoint(griffJoint);
                            // The bodies are reached through the joint, so this must come before
                            // griffJoint is cleared.
                            griffJoint.GetBodyA().AngularVelocity = 20f;
                            griffJoint.GetBodyB().AngularVelocity = 20f;
                            griffJoint = null;
                            OsSound.PlaySound("GuitarBreak");
                            LM.I.AddPunkte(punkte, this, true);
                        }
                    }, 0.05f);
                }
            }
            catch
            {
            }
        }

        public void DoReaktOnReaktiveRampe()
        {
            try
            {
                if (!this.IsDestroyed)
                {
                    DestroyGuitar(500);
                }
                // Runs even if the guitar was already broken, with the same 0.05 second delay as
                // the break.
                ScheduleOnce(PushOffRampe, 0.05f);
            }
            catch
            {
            }
        }

        void PushOffRampe(float t)
        {
            {
                // Stronger than the neck's push, and applied at the centre of mass so it adds no
                // spin.
                var xforce = CCRandom.GetRandomFloat(-1.8f, 1.8f);
                var yforce = CCRandom.GetRandomFloat(1.6f, 2.8f);
                this.Body.ApplyLinearImpulse(new b2Vec2(xforce, yforce), Body.WorldCenter);

            }
        }
    }
}
