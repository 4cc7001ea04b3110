/*
 * Base for breakable level items whose visible parts are separate physics sprites, welded to the
 * main body under a name. Subclasses add parts with AddSpriteToMe, weld them with CreateWeldJoint,
 * and later swap or drop those joints with RejoinJoint or RemoveJoints; joints and jointedSprites
 * share the same name keys. OnBeginContact sorts each new contact into ramp, ground or protagonist
 * and passes it to the subclass hooks. The item stays hidden from construction until ReadyToShow
 * syncs every part with its physics body.
 */
using System;
using CocosSharp;
using Box2D.Dynamics.Contacts;
using Box2D.Dynamics;
using Box2D.Collision.Shapes;
using Box2D.Common;
using System.Collections.Generic;
using Box2D.Dynamics.Joints;

namespace FireFire
{
    public abstract class ItemDestroyable : ItemBase
    {
        /// <summary>
        /// Keyed by the same part names as jointedSprites; RemoveJoints deletes from both together.
        /// </summary>
        protected readonly Dictionary<string, b2Joint> joints;

        protected readonly Dictionary<string, CCFadebleSprite> jointedSprites;

        /// <summary>
        /// Set only after OnBodenContacted returns, so the hook reads false during the first ground
        /// contact.
        /// </summary>
        public bool BodenContacted { get; private set; }

        /// <summary>
        /// Incremented after OnRampeContacted, so during the first ramp contact the hook still
        /// reads 0.
        /// </summary>
        public int RampenContacts { get; private set; }

        public bool IsDamaged { get; protected set; }

        public bool IsDestroyed { get; protected set; }

        private object[] BonusItems;

        public ItemDestroyable(CCSpriteFrame frame, params object[] bonusItems)
            : base(frame)
        {
            this.Visible = false;
            joints = new Dictionary<string, b2Joint>();
            jointedSprites = new Dictionary<string, CCFadebleSprite>();
            BonusItems = bonusItems;
        }

        protected void ReadyToShow()
        {
            // Parts are moved to their physics positions before being made visible.
            foreach (var item in jointedSprites.Values)
            {
                item.UpdateTransformByPhysics();
                item.Visible = true;
            }

            Visible = true;
            this.UpdateTransformByPhysics();
            
        }

        protected abstract void OnContacted(b2Fixture otherFixture);

        protected abstract void OnBodenContacted();

        protected abstract void OnRampeContacted(CCRampe rampe);
        
        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            // The branches are exclusive and checked in this order; a fixture matching none, or a
            // protagonist fixture without a CCProtagonist, only reaches OnContacted.
            if (otherFixture.Is(Category.Rampe))
            {
                this.OnRampeContacted(LM.I.Level.Rampe);
                RampenContacts += 1;
            }
            else if (otherFixture.Is(Category.Boden))
            {
                this.OnBodenContacted();
                BodenContacted = true;
            }
            else if (otherFixture.Is(Category.Protagonist))
            {
                var sp = otherFixture.Body.UserData as CCProtagonist;
                if (sp != null)
                {
                    // Only the other body's absolute vertical speed is passed, e.g. a protagonist
                    // falling at -12 gives 12, whatever this item's own velocity is.
                    var relSpeed = Math.Abs(otherFixture.Body.LinearVelocity.y);
                    OnProtagonistContacted(sp, relSpeed);
                }
            }

            OnContacted(otherFixture);
        }

        protected virtual void OnProtagonistContacted(CCProtagonist hero, float speed)
        {
            
        }

        public override void Collected()
        {
        }

        public override void NotCollected()
        {
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate name. The part starts at this item's position,
        /// layered zOrder above it: ZOrder 5 with zOrder 2 gives 7.
        /// </summary>
        protected void AddSpriteToMe(string name, CCFadebleSprite sprite, int zOrder = 0)
        {
            this.jointedSprites.Add(name, sprite);

            sprite.Position = this.Position;
            LM.I.Level.Movables.Add(sprite, ZOrder + zOrder);
        }

        protected b2Body GetBodyOf(string name)
        {
            // Throws for a name that was never added or was already removed by RemoveJoints.
            return this.jointedSprites[name].Body;
        }

        protected void CreateWeldJoint(string name, float x, float y)
        {
            // The part must already have its body, and a second weld under the same name makes
            // joints.Add throw. Only anchor B is set, in the part's local frame.
            b2WeldJointDef wjd = new b2WeldJointDef();
            wjd.BodyA = Body;
            wjd.BodyB = GetBodyOf(name);
            wjd.localAnchorB.Set(x,y);
            wjd.CollideConnected = false;
            var joint = World.CreateJoint(wjd);
            this.joints.Add(name, joint);
        }

        protected void RejoinJoint(string name, b2JointDef newJoin)
        {
            // Unknown names leave newJoin unused; otherwise its BodyA and BodyB are overwritten,
            // so callers only set joint-specific fields.
            if (this.joints.ContainsKey(name))
            {
                World.DestroyJoint(this.joints[name]);
                newJoin.BodyA = Body;
                newJoin.BodyB = GetBodyOf(name);
                this.joints[name] = World.CreateJoint(newJoin);
            }
        }

        protected void RemoveJoints(params string[] namen)
        {
            try
            {
                if (namen != null)
                {
                    // Names without a joint are skipped; the sprite stays in the level's movables.
                    foreach (var item in namen)
                    {
                        if (this.joints.ContainsKey(item))
                        {
                            World.DestroyJoint(joints[item]);
                            joints.Remove(item);
                            jointedSprites.Remove(item);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        protected void GenerateBonusItemsAfterDestroy()
        {
            GenerateBonusItems(BonusItems);
        }

        protected void ShowGlasSplitter()
        {
            var explo = new CCParticleExplosion(Position);
            explo.TotalParticles = 70;
            explo.StartColor = new CCColor4F(224, 253, 255, 255);
            explo.EndColor = new CCColor4F(224, 253, 255, 255);
            explo.StartSize = 5;
            explo.EndSize = 6;
            explo.Life = 0.045f;
            explo.Speed = 290;
            var frame = GameAssets.GetItem("TV-brok-5");
            explo.Texture = frame.Texture;
            explo.TextureRect = frame.TextureRectInPixels;
            explo.Scale = 0.85f;
            explo.BlendFunc = CCBlendFunc.Additive;
            explo.AutoRemoveOnFinish = true;
            // Without the batch the effect is configured but never attached, so nothing shows.
            if (CCFenster.WinExplBatch != null)
            {
                CCFenster.WinExplBatch.AddChild(explo);
            }
        }

        /// <summary>
        /// Static, so one throttle is shared by all destroyable items.
        /// </summary>
        private static DateTime lastPlayTime;

        protected void PlayBangTimed(int nr, int waitTime = 50)
        {
            // Measured from the last bang actually played: with waitTime 50, calls at 0, 30 and 60
            // ms play at 0 and 60 only. The default DateTime value lets the first call play.
            if (DateTime.UtcNow - lastPlayTime > TimeSpan.FromMilliseconds(waitTime))
            {
                lastPlayTime = DateTime.UtcNow;
                GameSound.PlayBang(nr, false);
            }
        }
    }
}
