/*
 * Represents one of three broken bottle pieces as a fading sprite with a dynamic physics body. The
 * constructor picks the sprite frame by piece number and schedules a fade, and OnCreateBody builds
 * a body whose outline depends on the same number. The contact callbacks do the rest: the first
 * ground hit starts a fade and narrows collisions to the ground, any contact may play a bang, and
 * leaving a ramp spawns one small glass shard. DoReaktOnReaktiveRampe, reached through
 * IInteractWithRampe, kicks the piece upward and narrows its collisions in the same way.
 */
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using CocosSharp;
using System;

namespace FireFire
{
    public class CCBottleSchrott : CCFadebleSprite, IInteractWithRampe
    {
        /// <summary>
        /// Piece number; 1, 2 and 3 each select both the sprite frame and the collision shape in
        /// OnCreateBody.
        /// </summary>
        readonly int nr;
        /// <summary>
        /// Starting body angle, taken from the bottle so the piece keeps the rotation the bottle
        /// had.
        /// </summary>
        readonly float angle;
        /// <summary>
        /// Guards GenerateScherbenForRampe so each piece spawns at most one shard, however often it
        /// leaves a ramp.
        /// </summary>
        bool scherbeBereitsGeneriert = false;
        /// <summary>
        /// Set on the first ground contact so the fade and the filter change run only once.
        /// </summary>
        protected bool HatteBodenKontakt;

        static CCSpriteFrame GetFrame(int nr)
        {
            return GameAssets.GetItem("Flasche-" + nr);
        }

        public CCBottleSchrott(int nr, float parentAngle, CCPoint parentPosition) : base(GetFrame(nr))
        {
            this.nr = nr;
            this.angle = parentAngle;


            BlendFunc = CCBlendFunc.NonPremultiplied;
            // Fades after 10 seconds, so a piece that never reaches the ground still disappears.
            ScheduleOnce((t) => { FadeOut(10); } , 10);
        }


        protected override void OnCreateBody(b2World world)
        {

            #region create body
            b2BodyDef bodyDef = new b2BodyDef();

            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));

            // Random sideways speed from -4 to 4 and a downward speed between -4 and -10, so the
            // pieces scatter as they fall.
            bodyDef.linearVelocity = new b2Vec2(CCRandom.GetRandomFloat(-4, 4), CCRandom.GetRandomFloat(-4, -10));
            bodyDef.angularVelocity = CCRandom.GetRandomFloat(-1.8f, 1.8f);
            bodyDef.angle = angle;

            Body = world.CreateBody(bodyDef);

            if (Body != null)
            {
                b2PolygonShape bodyShape = new b2PolygonShape();

                switch (nr)
                {
                    case 1:
                        {
                            // SetAsBox takes half extents, so piece 1 is a 0.2 by 0.6 box.
                            bodyShape.SetAsBox(0.1f, 0.3f);
                        }
                        break;
                    case 2:
                        {
                            // Five-vertex outline for piece 2, listed counter-clockwise as Box2D
                            // polygons require.
                            var newVertex = new b2Vec2[5];
                            newVertex[0].Set(0.02f, 0.31f);
                            newVertex[1].Set(-0.22f, 0.10f);
                            newVertex[2].Set(-0.34f, -0.19f);
                            newVertex[3].Set(0.29f, -0.19f);
                            newVertex[4].Set(0.30f, 0.10f);
                            bodyShape.Set(newVertex, 5);
                        }
                        break;
                    case 3:
                        {
                            bodyShape.SetAsBox(0.15f, 0.12f);
                        }
                        break;
                }

                b2FixtureDef bodyFixtureDef = new b2FixtureDef();
                bodyFixtureDef.shape = bodyShape;
                bodyFixtureDef.density = 0.25f;
                bodyFixtureDef.friction = 0.7f;
                bodyFixtureDef.restitution = 0.4f;
                bodyFixtureDef.filter.categoryBits = (ushort)Category.Flasche;
                // Accepts contacts with the player, ground, ramps, borders and scrap, but not with
                // other bottle pieces.
                bodyFixtureDef.filter.maskBits = (ushort)(Category.Protagonist | Category.Boden | Category.Rampe | Category.Grenze | Category.Schrott);

                Body.CreateFixture(bodyFixtureDef);
            }
            #endregion
        }

        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
        {
            if (!HatteBodenKontakt && otherFixture.Is(Category.Boden))
            {
                HatteBodenKontakt = true;

                FadeOut(2, 5);
                DisableContact();
            }
            // Runs for every contact, not only the first ground hit.
            PlayDamageSound();
        }

        public override void OnEndContact(Box2D.Dynamics.b2Fixture myFixture, Box2D.Dynamics.b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
        {
            if (!scherbeBereitsGeneriert && otherFixture.Is(Category.Rampe))
            {
                scherbeBereitsGeneriert = true;
                GenerateScherbenForRampe();
            }
        }

        void PlayDamageSound()
        {
            // Two random draws: the first decides whether any sound plays, the second picks bang 4
            // or bang 2.
            if (CCRandom.GetRandomInt(0, 1) == 0)
            {
                if (CCRandom.GetRandomInt(0, 1) == 0)
                    GameSound.PlayBang(4);
                else
                    GameSound.PlayBang(2);
            }
        }

        private void DisableContact()
        {
            // Keeps category Flasche but masks everything except Boden, so the piece stops
            // reacting to ramps, players and scrap and only lands.
            var cFilter = new b2Filter((ushort)Category.Flasche, (ushort)Category.Boden, 0);
            Body.FixtureList.SetFilterData(cFilter);
        }

        public void DoReaktOnReaktiveRampe()
        {
            try
            {
                // Impulse of -2.2 to 2.5 sideways and 0.6 to 1 upward, applied at the centre of
                // mass so it adds no spin.
                float px = CCRandom.GetRandomFloat(-2.2f, 2.5f);
                float py = CCRandom.GetRandomFloat(0.6f, 1);
                Body.ApplyLinearImpulse(new b2Vec2(px, py), Body.WorldCenter);
                DisableContact();
            } catch(Exception)
            {

            }
        }

        void GenerateScherbenForRampe()
        {
            try
            {
                CCMiniGlas glas = new CCMiniGlas(GameAssets.GetItem("Flasche-4"));
                glas.Position = Position;
                // Added to the grandparent at z-order 499 rather than under this sprite, so the
                // shard is not tied to the fading piece.
                Parent.Parent.AddChild(glas, 499);
                // Deferred with a zero delay because Box2D locks the world during contact
                // callbacks, so the shard's body cannot be created inside OnEndContact.
                ScheduleOnce((t) => { glas.AddToWorld(World); }, 0);
            } catch(Exception)
            {

            }
        }



        void fb(float t)
        {
            FadeOut(5);
        }
    }
}
