/*
 * Ties CocosSharp sprites to Box2D bodies. A subclass builds its body in OnCreateBody, which
 * AddToWorld calls before storing the sprite in Body.UserData. UpdateTransformByPhysics copies the
 * body's position, converted from meters to points, and its angle onto the sprite, and flags
 * sprites that fell below the screen. Destroy detaches the sprite from its parent and the body
 * from the world. Collision categories are compared and set as ushort category bits.
 */
using System.Collections.Generic;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
    public static class Phys
    {
        /// <summary>
        /// Points per meter. For example, a body at x = 2.5 m is drawn at 80 points.
        /// </summary>
        public static int PTM_RATIO = 32; //32
    }

    public static class PhysExtensions
    {
        public static bool Is(this b2Fixture fixture, Category mask)
        {
            // This tests exact equality with the category bits, not a mask overlap, so a fixture
            // carrying several combined bits does not match a single category.
            return fixture != null && fixture.Filter.categoryBits == (ushort)mask;
        }
    }

    public abstract class CCPhysicsSprite : CCSprite, IColapsable
    {
        /// <summary>
        /// Only assignments through a CCPhysicsSprite-typed reference update this field, which WMS
        /// reads. The property is declared without override, so it hides the base Scale.
        /// </summary>
        private float scale = 1;
        public b2Body Body {get; protected set;}
        public b2World World { get; protected set; }
        protected abstract void OnCreateBody(b2World world);
        public bool ReadyForDestroy { get; set; }

        protected CCPhysicsSprite(string fileName): base(fileName)
        { }

        protected CCPhysicsSprite(CCTexture2D textur): base(textur, null, false)
        { }

        protected CCPhysicsSprite(CCSpriteFrame frame) : base(frame)
        {       
            BlendFunc = CCBlendFunc.NonPremultiplied;   
        }

        protected CCPhysicsSprite(CCTexture2D f, CCRect r) : base(f, r, false)
        { }

        public void AddToWorld(b2World world)
        {
                World = world;
                OnCreateBody(world);

                // OnCreateBody may leave Body null, in which case no UserData link is made.
                if (Body != null)
                {
                    Body.UserData = this;
                }      
        }

        public float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                base.Scale = scale;
            }
        }

        public virtual void UpdateTransformByPhysics()
        {
            if(Body !=null)
            {
                b2Vec2 pos = Body.Position;
                float x = MtP(pos.x);
                float y = MtP(pos.y);
                this.Position = new CCPoint(x, y);
                // Box2D angles are counter-clockwise radians and CocosSharp rotation is clockwise
                // degrees, hence the negation. For example, π/2 becomes -90.
                this.Rotation = CCMacros.CCRadiansToDegrees(Body.Angle) * -1;

                // Ausserhalb des sichtbaren Bereich => remove
                if (this.Position.Y < -100)
                {
                    // This only sets the flag; the actual removal is left to whoever checks
                    // ReadyForDestroy.
                    ReadyForDestroy = true;
                }
            }
        }

        public virtual void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
        }

        public virtual void OnEndContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
        }

        public IEnumerable<b2Body> GetContactedBodies()
        {
            // The sprite's body may be fixture A or B of a contact, so both sides are checked and
            // only the other body is yielded. The enumeration is lazy and reads Body when
            // iteration starts.
            var edge = Body.ContactList;
            while (edge != null)
            {
                if (Body != edge.Contact.GetFixtureA().Body)
                {
                    yield return edge.Contact.GetFixtureA().Body;
                }
                if (Body != edge.Contact.GetFixtureB().Body)
                {
                    yield return edge.Contact.GetFixtureB().Body;
                }

                edge = edge.Next;
            }
        }

        protected bool IsGroundContact(b2Fixture fixture)
        {
            return fixture.Is(Category.Boden);
        }

        protected void Refilter(Category iAm, Category iCollideWith)
        {
            if (Body != null && Body.FixtureList != null)
            {
                // Only the first fixture in FixtureList gets the new filter.
                Body.FixtureList.SetFilterData(new b2Filter() { categoryBits = (ushort)iAm, maskBits = (ushort)iCollideWith });
            }
        }

        /// <summary>
        /// Uses the shared scale from StageLayerBase, which stays 0 until some layer's
        /// ReferenzScale has been read.
        /// </summary>
        public static float WRS(float absolut)
        {
            return absolut * StageLayerBase.ReferenzScaleGlobal;
        }  
  
        protected virtual float WMS(float absolut)
        {
            return absolut * Scale;
        }



        public float PtM(float point)
        {
            return point / Phys.PTM_RATIO;
        }

        public float MtP(float point)
        {
            return point * Phys.PTM_RATIO;
        }

        public virtual void Destroy()
        {
            // Without both a body and a parent, nothing happens. Body is set to null afterwards,
            // so repeated calls are no-ops.
            if (Body != null && Parent != null)
            {
                Parent.RemoveChild(this);
                Body.SetActive(false);
                World.DestroyBody(Body);
                Body = null;
                Dispose();
                UnscheduleAll();
            }
        }
    }
}
