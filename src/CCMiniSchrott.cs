/*
 * Handles small splinters as dynamic boxes that hit street, ramp, hero and boundary walls. Each
 * splinter starts fading out when it is created. Touching the street shortens that fade. Leaving
 * any other contact plays a clink. A reactive ramp throws splinters up through
 * DoReaktOnReaktiveRampe.
 */
using System;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Kleine Splitter (Kategorie Schrott), die auf der Rampe liegen bleiben und beim Berühren klirren.
    /// </summary>
    public abstract class CCMiniSchrott : CCFadebleSprite, IInteractWithRampe
    {
        /// <summary>
        /// Static, so clinks of all splinters together play at most once per 200 ms.
        /// </summary>
        static DateTime lastContactSound;

        protected CCMiniSchrott(CCSpriteFrame frame)
            : base(frame)
        {
            Scale = WRS(1);
            // Starts fading after 30 s and takes 3 s, so an untouched splinter is gone after about
            // 33 s.
            FadeOut(3, 30);
        }

        protected override void OnCreateBody(b2World world)
        {
            var bodyDef = new b2BodyDef();
            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
            Body = world.CreateBody(bodyDef);

            var shape = new b2PolygonShape();
            shape.SetAsBox(PtM(WMS(ContentSize.Width / 2)), PtM(WMS(ContentSize.Height / 2)));

            var fd = new b2FixtureDef();
            fd.shape = shape;
            fd.density = 0.2f;
            fd.friction = 0.9f;
            fd.restitution = 0.1f;
            fd.filter.categoryBits = (ushort)Category.Schrott;
            fd.filter.maskBits = Boden + Rampe + Protagonist + (ushort)Category.Grenze;
            Body.CreateFixture(fd);
        }

        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            if (IsGroundContact(otherFixture))
            {
                // FadeOut only shortens a running fade, so street contact cuts the remaining 33 s
                // to 5 s, and further street contacts change nothing.
                FadeOut(2, 3);
            }
        }

        public override void OnEndContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            if (!IsGroundContact(otherFixture) && DateTime.UtcNow - lastContactSound > TimeSpan.FromMilliseconds(200))
            {
                lastContactSound = DateTime.UtcNow;
                PlayContactSound();
            }
        }

        protected virtual void PlayContactSound()
        {
            GameSound.PlayBang(2, false);
        }

        public void DoReaktOnReaktiveRampe()
        {
            try
            {
                // Box2D impulse is mass times velocity change, so every splinter gets 4–8 m/s
                // upward and −4 to 4 m/s sideways, whatever its size.
                var x = CCRandom.GetRandomFloat(-4f, 4f) * Body.Mass;
                var y = CCRandom.GetRandomFloat(4f, 8f) * Body.Mass;
                Body.ApplyLinearImpulse(new b2Vec2(x, y), Body.WorldCenter);
                Refilter(Category.Schrott, Category.Boden);
            }
            catch
            {
            }
        }
    }
}
