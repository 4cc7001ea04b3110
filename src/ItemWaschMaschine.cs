/*
 * A sprite with a physics body that falls apart on impact: its main body is welded to five part
 * sprites, which break loose and scatter when it hits the floor or a ramp. AddedToScene creates
 * the parts in a fixed order, and OnCreateBody then welds the main body to each one, which keeps
 * the joints and jointSprites lists aligned index by index. Contacts trigger DestroyMaschine,
 * which defers joint removal to a scheduled callback and then nulls joints. That null is the
 * shared StillConnected flag, which the parts read before detaching themselves.
 */
using System;
using System.Collections.Generic;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Collision.Shapes;
using CocosSharp;
using Box2D.Dynamics.Joints;

namespace FireFire
{
    public class ItemWaschMaschine : CCFadebleSprite, ISupportFlyingPoints
    {
        #region FIELDS

        /// <summary>
        /// Welds from the main body to each part, stored in jointSprites order; the list becomes
        /// null once the machine has come apart.
        /// </summary>
        private List<b2Joint> joints;
        /// <summary>
        /// Parts in creation order: ItemWmDeckel, ItemWmFenster, ItemWmSeite, ItemWmUnterDeckel,
        /// ItemWmUnterSockel. OnCreateBody and DestroyMaschine address them by index.
        /// </summary>
        private List<ItemWmTeil> jointSprites;

        #endregion

        #region ctor

        public ItemWaschMaschine()
            : base(GameAssets.GetItem("WaschMaschine"))
        {
            joints = new List<b2Joint>(5);
            jointSprites = new List<ItemWmTeil>(5);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            // Every part starts at the machine's position, with a z-order from +5 (ItemWmDeckel)
            // down to +1 (ItemWmUnterSockel), so all parts draw above the main sprite. The
            // insertion order here fixes the indices 0 to 4 that OnCreateBody relies on.
            ItemWmTeil child = new ItemWmDeckel(this);
            child.Position = this.Position;
            jointSprites.Add(child);
            LM.I.Level.Movables.Add(child, this.ZOrder + 5);
            child = new ItemWmFenster(this);
            child.Position = this.Position;
            jointSprites.Add(child);
            LM.I.Level.Movables.Add(child, this.ZOrder + 4);
            child = new ItemWmSeite(this);
            child.Position = this.Position;
            jointSprites.Add(child);
            LM.I.Level.Movables.Add(child, this.ZOrder + 3);
            child = new ItemWmUnterDeckel(this);
            child.Position = this.Position;
            jointSprites.Add(child);
            LM.I.Level.Movables.Add(child, this.ZOrder + 2);
            child = new ItemWmUnterSockel(this);
            child.Position = this.Position;
            jointSprites.Add(child);
            LM.I.Level.Movables.Add(child, this.ZOrder + 1);
        }

        #endregion

        #region Override
        
        public CCPoint PointsPosition
        {
            get
            {
                // Offsets Position by half the scaled size on each axis; for example, position
                // (100, 50) with scaled size 80 by 120 gives (140, 110).
                return new CCPoint(PositionX + ScaledContentSize.Width / 2, PositionY + ScaledContentSize.Height / 2);
            }
        }

        /// <summary>
        /// Reads jointSprites[0] to [4] and their Body, so the five parts from AddedToScene must
        /// already exist and have bodies; a shorter list makes the indexing throw.
        /// </summary>
        protected override void OnCreateBody(b2World world)
        {
            b2BodyDef bodyDef = new b2BodyDef();
            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position = new b2Vec2(this.PtM(this.Position.X), this.PtM( this.Position.Y));
            // x is drawn from -1.8 to 1.8 and y from 0 to 3.8, so the machine never starts moving
            // downward; spin lies within ±0.5.
            bodyDef.linearVelocity = new b2Vec2(CCRandom.GetRandomFloat(-1.8f, 1.8f), CCRandom.GetRandomFloat(0.0f, 3.8f));
            bodyDef.angularVelocity = CCRandom.GetRandomFloat(-0.5f, 0.5f);
            Body = world.CreateBody(bodyDef);

            // Define a box shape for our dynamic body.
            b2PolygonShape dynamicBox = new b2PolygonShape();
            // SetAsBox takes half extents, so the box is 1.4 by 1.9 world units.
            dynamicBox.SetAsBox(.7f, .95f);

            // Define the dynamic body fixture.
            b2FixtureDef fixtureDef = new b2FixtureDef();
            fixtureDef.shape = dynamicBox;

            // Set the box density to be non-zero, so it will be dynamic.
            fixtureDef.density = 0.5f;
            fixtureDef.friction = 0.8f;
            fixtureDef.restitution = 0.05f;
            fixtureDef.filter.categoryBits = (ushort)Category.Schrott;
            // Box2D lets two fixtures collide only when each one's category is in the other's
            // mask. The main body accepts Schrott, but most parts leave Schrott out of their own
            // mask, so the two still pass through each other.
            fixtureDef.filter.maskBits = (ushort)(Category.Protagonist | Category.Schrott | Category.Boden | Category.Balken | Category.Rampe | Category.Grenze);
            Body.CreateFixture(fixtureDef);
            b2WeldJointDef weldDef = new b2WeldJointDef();
            weldDef.BodyA = this.Body;
            weldDef.BodyB = this.jointSprites[0].Body;

            // localAnchorA stays at the main body's origin, so the part's anchor point is held on
            // the machine centre. Anchor (0, -1.06) therefore puts the ItemWmDeckel centre 1.06
            // units above the machine centre in the machine's frame.
            weldDef.localAnchorB = new b2Vec2(0, -1.06f);
            weldDef.CollideConnected = false;
            // Appending in part order keeps joints[i] paired with jointSprites[i].
            joints.Add(World.CreateJoint(weldDef));

            b2WeldJointDef weldDef2 = new b2WeldJointDef();
            weldDef2.BodyA = this.Body;
            weldDef2.BodyB = this.jointSprites[1].Body;

            weldDef2.localAnchorB.Set(0.1f, -0.07f);
            weldDef2.CollideConnected = false;
            joints.Add(World.CreateJoint(weldDef2));

            b2WeldJointDef weldDef3 = new b2WeldJointDef();
            weldDef3.BodyA = this.Body;
            weldDef3.BodyB = this.jointSprites[2].Body;

            weldDef3.localAnchorB = new b2Vec2(-0.8f, 0);
            weldDef3.CollideConnected = false;
            joints.Add(World.CreateJoint(weldDef3));

            b2WeldJointDef weldDef4 = new b2WeldJointDef();
            weldDef4.BodyA = this.Body;
            weldDef4.BodyB = this.jointSprites[3].Body;

            weldDef4.localAnchorB = new b2Vec2(-0.39f, 0.8f);
            weldDef4.CollideConnected = false;
            joints.Add(World.CreateJoint(weldDef4));

            b2WeldJointDef weldDef5 = new b2WeldJointDef();
            weldDef5.BodyA = this.Body;
            weldDef5.BodyB = this.jointSprites[4].Body;

            weldDef5.localAnchorB = new b2Vec2(0.075f, 1f);
            weldDef5.CollideConnected = false;
            joints.Add(World.CreateJoint(weldDef5));
        }

        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
        {
            // Floor contact breaks the machine apart, passes Grenze | Boden to Refilter and fades
            // it out; ramp contact also breaks it apart and may award points.
            if (otherFixture.Is(Category.Boden))
            {
                DestroyMaschine();
                Refilter(Category.Schrott, Category.Grenze | Category.Boden);
                this.FadeOut(2f, 10);
            }
            else if (otherFixture.Is(Category.Rampe))
            {
                // joints is nulled only inside DestroyMaschine's scheduled callback, so points are
                // awarded for ramp contacts that arrive before that callback runs.
                if (joints != null)
                {
                    LM.I.AddPunkte(275, this, true);
                }
                DestroyMaschine();
                this.FadeOut(4f, 10);
            }
            // On the first contact joints is still set because teardown is deferred, so the timed
            // bang plays only for contacts after the machine has come apart.
            if (!this.StillConnected)
            {
                PlayBoomTimed();
            }
        }
        #endregion

        #region voids
        /// <summary>
        /// Shared by all ItemWaschMaschine instances, so the throttle is global; its default
        /// DateTime.MinValue lets the first call play.
        /// </summary>
        private static DateTime lastEffectPlay;
        public void PlayBoomTimed()
        {
            // Contacts at 0, 300 and 500 ms play at 0 and at 500 only: 300 - 0 is not over 400,
            // but 500 - 0 is.
            if (DateTime.UtcNow - lastEffectPlay > TimeSpan.FromMilliseconds(400))
            {
                lastEffectPlay = DateTime.UtcNow;
                GameSound.PlayBang(12);
            }
        }

        private void DestroyMaschine()
        {
            try
            {
                // Once joints has been nulled, further calls do nothing.
                if (joints != null)
                {
                    GameSound.PlayBang(8);
                    // Box2D does not allow joints to be destroyed while the world is stepping and
                    // reporting contacts, so teardown is scheduled with zero delay to run on a
                    // later tick.
                    this.ScheduleOnce(t =>
                            {
                                for (int i = 0; i < joints.Count; i++)
                                {
                                    // Each still-active weld is destroyed, and the part at the
                                    // same index gets a random kick.
                                    if (joints[i].IsActive())
                                    {
                                        World.DestroyJoint(joints[i]);
                                        jointSprites[i].DoReaktOnReaktiveRampe();
                                    }
                                }
                                joints = null;
                                this.CreateGlasSplitter();
                            }, 0);
                }
            }
            catch
            {
                // kann gelegentlich NPEsein.
            }
        }

        private void CreateGlasSplitter()
        {
            var emitter = new CCParticleExplosion(this.Position);
            emitter.TotalParticles = 70;
            // Start and end colours are equal, so particles keep one tint. Texture and rect come
            // from a single sprite frame, so each particle draws that frame.
            emitter.StartColor = new CCColor4F(224f / 255f, 253f / 255f, 1f, 1f);
            emitter.EndColor = new CCColor4F(224f / 255f, 253f / 255f, 1f, 1f);
            emitter.StartSize = 5;
            emitter.EndSize = 7;
            emitter.Life = 0.045f;
            emitter.Speed = 290;
            var frame = GameAssets.GetItem("TV-brok-5");
            emitter.Texture = frame.Texture;
            emitter.TextureRect = frame.TextureRectInPixels;
            emitter.Scale = 0.85f;
            emitter.BlendFunc = CCBlendFunc.Additive;
            emitter.AutoRemoveOnFinish = true;
            // Without a WinExplBatch the emitter is created but never attached, so no effect
            // appears.
            if (CCFenster.WinExplBatch != null)
            {
                CCFenster.WinExplBatch.AddChild(emitter);
            }
        }

        #endregion

        #region Props

        private bool StillConnected
        {
            get { return joints != null; }
        }

        #endregion

        /// <summary>
        /// Holds a reference to the machine so each part can check StillConnected, and supplies the
        /// shared contact and kick behaviour.
        /// </summary>
        private abstract class ItemWmTeil : CCFadebleSprite, IInteractWithRampe
        {
            private readonly ItemWaschMaschine parent;
            public ItemWmTeil(ItemWaschMaschine parent, CCSpriteFrame frame)
                : base(frame)
            {
                this.parent = parent;
                this.Opacity = parent.Opacity;
            }

            public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
            {
                if (otherFixture.Is(Category.Boden) || otherFixture.Is(Category.Rampe))
                {
                    // While the machine is still connected, a part that lands on floor or ramp
                    // detaches itself by destroying the first joint in its own list. The weld from
                    // OnCreateBody is the only joint this class creates for a part.
                    if (parent.StillConnected)
                    {
                        World.DestroyJoint(Body.JointList.Joint);
                        this.DoReaktOnReaktiveRampe();
                    }
                    this.FadeOut(3f, 10);
                    this.Refilter(Category.Schrott, Category.Protagonist);
                }
                // Every contact, not only floor or ramp, plays bang 9 or 10 at random.
                int idx = CCRandom.GetRandomInt(9, 10);
                GameSound.PlayBang(idx);
            }

            public virtual void DoReaktOnReaktiveRampe()
            {
                try
                {
                    // The impulse is applied at the centre of mass, so it pushes the part upward
                    // (y from 0.3 to 1.0) without adding torque; spin is instead set directly to a
                    // positive value between 0.05 and 0.5.
                    var x = CCRandom.GetRandomFloat(-1.8f, 1.8f);
                    var y = CCRandom.GetRandomFloat(0.3f, 1.0f);
                    Body.AngularVelocity = CCRandom.GetRandomFloat(0.05f, 0.5f);
                    Body.ApplyLinearImpulse(new b2Vec2(x, y), Body.WorldCenter);
                }
                catch
                {
                    // kann gelegentlich NPEsein.
                }
            }
        }

        private class ItemWmDeckel : ItemWmTeil
        {
            public ItemWmDeckel(ItemWaschMaschine parent)
                : base(parent, GameAssets.GetItem("WaschMaschine-2"))
            {

            }

            protected override void OnCreateBody(b2World world)
            {
                b2BodyDef bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position = new b2Vec2(this.PtM(this.Position.X), this.PtM(this.Position.Y));
                Body = world.CreateBody(bodyDef);

                // Define a box shape for our dynamic body.
                b2PolygonShape dynamicBox = new b2PolygonShape();
                // Half extents give a thin plate 1.3 by 0.2 units; restitution 0.5 makes it the
                // bounciest part.
                dynamicBox.SetAsBox(.65f, 0.1f);

                // Define the dynamic body fixture.
                b2FixtureDef fixtureDef = new b2FixtureDef();
                fixtureDef.shape = dynamicBox;

                // Set the box density to be non-zero, so it will be dynamic.
                fixtureDef.density = 0.2f;
                fixtureDef.friction = 0.3f;
                fixtureDef.restitution = 0.5f;
                fixtureDef.filter.categoryBits = (ushort)Category.Schrott;
                fixtureDef.filter.maskBits = (ushort)(Category.Protagonist | Category.Grenze | Category.Balken | Category.Boden | Category.Rampe);
                Body.CreateFixture(fixtureDef);
            }
        }

        private class ItemWmFenster : ItemWmTeil
        {
            public ItemWmFenster(ItemWaschMaschine parent)
                : base(parent, GameAssets.GetItem("WaschMaschine-1"))
            {

            }

            protected override void OnCreateBody(b2World world)
            {
                b2BodyDef bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position = new b2Vec2(this.PtM(this.Position.X), this.PtM(this.Position.Y));
                Body = world.CreateBody(bodyDef);

                // Define a circle shape for our dynamic body.
                b2CircleShape dynamicCircle = new b2CircleShape();
                dynamicCircle.Radius = 0.4f;

                // Define the dynamic body fixture.
                b2FixtureDef fixtureDef = new b2FixtureDef();
                fixtureDef.shape = dynamicCircle;

                // Set the density to be non-zero, so it will be dynamic.
                fixtureDef.density = 0.2f;
                fixtureDef.friction = 0.4f;
                fixtureDef.restitution = 0.3f;
                fixtureDef.filter.categoryBits = (ushort)Category.Schrott;
                fixtureDef.filter.maskBits = (ushort)(Category.Protagonist | Category.Grenze | Category.Balken | Category.Boden | Category.Rampe);
                Body.CreateFixture(fixtureDef);
            }

            /// <summary>
            /// Overrides the base handler without touching the joint, so ItemWmFenster is released
            /// only by DestroyMaschine; on floor or ramp it just fades and refilters.
            /// </summary>
            public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
            {
                if (otherFixture.Is(Category.Boden) || otherFixture.Is(Category.Rampe))
                {
                    this.FadeOut(5f, 5);
                    this.Refilter(Category.Schrott, (Category.Boden | Category.Protagonist));
                }
                int idx = CCRandom.GetRandomInt(9, 10);
                GameSound.PlayBang(idx);
            }
        }

        private class ItemWmSeite : ItemWmTeil
        {
            public ItemWmSeite(ItemWaschMaschine parent)
                : base(parent, GameAssets.GetItem("WaschMaschine-3"))
            {

            }

            protected override void OnCreateBody(b2World world)
            {
                b2BodyDef bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position = new b2Vec2(this.PtM(this.Position.X), this.PtM(this.Position.Y));
                Body = world.CreateBody(bodyDef);

                // Define a box shape for our dynamic body.
                b2PolygonShape dynamicBox = new b2PolygonShape();
                // A tall thin strip, 0.1 by 1.6 units.
                dynamicBox.SetAsBox(0.05f, 0.8f);

                // Define the dynamic body fixture.
                b2FixtureDef fixtureDef = new b2FixtureDef();
                fixtureDef.shape = dynamicBox;

                // Set the box density to be non-zero, so it will be dynamic.
                fixtureDef.density = 0.2f;
                fixtureDef.friction = 0.4f;
                fixtureDef.restitution = 0.3f;
                fixtureDef.filter.categoryBits = (ushort)Category.Schrott;
                fixtureDef.filter.maskBits = (ushort)(Category.Protagonist | Category.Grenze | Category.Balken | Category.Boden | Category.Rampe);
                Body.CreateFixture(fixtureDef);
            }
        }

        private class ItemWmUnterDeckel : ItemWmTeil
        {
            public ItemWmUnterDeckel(ItemWaschMaschine parent)
                : base(parent, GameAssets.GetItem("WaschMaschine-4"))
            {

            }

            protected override void OnCreateBody(b2World world)
            {
                b2BodyDef bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position = new b2Vec2(this.PtM(this.Position.X), this.PtM(this.Position.Y));
                Body = world.CreateBody(bodyDef);

                // Define a box shape for our dynamic body.
                b2PolygonShape dynamicBox = new b2PolygonShape();
                dynamicBox.SetAsBox(.15f, 0.15f);

                // Define the dynamic body fixture.
                b2FixtureDef fixtureDef = new b2FixtureDef();
                fixtureDef.shape = dynamicBox;

                // Set the box density to be non-zero, so it will be dynamic.
                fixtureDef.density = 0.2f;
                fixtureDef.friction = 0.4f;
                fixtureDef.restitution = 0.3f;
                fixtureDef.filter.categoryBits = (ushort)Category.Schrott;
                fixtureDef.filter.maskBits = (ushort)(Category.Protagonist | Category.Grenze | Category.Balken | Category.Boden | Category.Rampe);
                Body.CreateFixture(fixtureDef);
            }
        }

        private class ItemWmUnterSockel : ItemWmTeil
        {
            public ItemWmUnterSockel(ItemWaschMaschine parent)
                : base(parent, GameAssets.GetItem("WaschMaschine-5"))
            {

            }

            protected override void OnCreateBody(b2World world)
            {
                b2BodyDef bodyDef = new b2BodyDef();
                bodyDef.type = b2BodyType.b2_dynamicBody;
                bodyDef.position = new b2Vec2(this.PtM(this.Position.X), this.PtM(this.Position.Y));
                Body = world.CreateBody(bodyDef);

                // Define a box shape for our dynamic body.
                b2PolygonShape dynamicBox = new b2PolygonShape();
                dynamicBox.SetAsBox(.7f, .09f);

                // Define the dynamic body fixture.
                b2FixtureDef fixtureDef = new b2FixtureDef();
                fixtureDef.shape = dynamicBox;

                // Set the box density to be non-zero, so it will be dynamic.
                fixtureDef.density = 0.2f;
                fixtureDef.friction = 0.4f;
                fixtureDef.restitution = 0.3f;
                fixtureDef.filter.categoryBits = (ushort)Category.Schrott;
                // Only this part's initial mask includes Schrott, so once unwelded it alone among
                // the parts can collide with the main body and other Schrott bodies.
                fixtureDef.filter.maskBits = (ushort)(Category.Protagonist | Category.Schrott | Category.Grenze | Category.Balken | Category.Boden | Category.Rampe);
                Body.CreateFixture(fixtureDef);
            }
        }
    }
}
