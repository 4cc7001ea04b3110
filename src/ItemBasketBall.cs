/*
 * Launches a bouncy circle body with a small random velocity and spin. It pays its Punkte out in
 * growing installments each time NotCollected is called, and pays nothing in Collected. Each
 * protagonist contact raises rampenCount, which enlarges the next installment. The first Boden
 * contact swaps the collision filter so the ball stops colliding with Boden.
 */
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
    public class ItemBasketBall : ItemFun
    {
        /// <summary>
        /// Installment multiplier read and raised by NotCollected and also raised by protagonist
        /// contacts.
        /// </summary>
        int rampenCount = 1;

        public ItemBasketBall ()
            : base (GameAssets.GetItem ("basketball"), WRS (1.3f))
        {
            Punkte = 750;
        }

        protected override void OnCreateBody (b2World world)
        {
            b2BodyDef bodyDef = new b2BodyDef ();
            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position.Set (PtM (Position.X), PtM (Position.Y));
            bodyDef.linearVelocity.Set (
					CCRandom.GetRandomFloat (-2f, 2f),
					CCRandom.GetRandomFloat (0, 4)
            );

            bodyDef.angularVelocity 
                = CCRandom.GetRandomFloat (-0.5f, 0.5f);

            Body = world.CreateBody (bodyDef);

            b2CircleShape shape = new b2CircleShape ();
            shape.Radius = 0.4f;

            b2FixtureDef fd = new b2FixtureDef ();
            fd.shape = shape;
            fd.density = 0.10f;
            fd.friction = 0.1f;
            fd.restitution = 0.9f;
            fd.filter.categoryBits = (ushort)Category.Coin;
            fd.filter.maskBits = Boden + Item + Protagonist;
            Body.CreateFixture (fd);
        }

        public override void Collected ()
        {
        }

        public override void NotCollected ()
        {
            if (Punkte != 0) {
                // With Punkte 750 and rampenCount 1, the first call pays 15 and leaves 735. The
                // cap makes the last call pay only what remains, so Punkte ends exactly at zero.
                // Any call after that fades the ball out instead of paying.
                int punkteToAdd = rampenCount * 15; 
                int real = punkteToAdd > Punkte ? Punkte : punkteToAdd;
                Punkte -= real;
                LM.I.AddPunkte (real, this);

                rampenCount++;
            } else {
                FadeOut (20);
            }
        }

        public override void OnBeginContact (b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            PlayAbprallSound ();

            if (otherFixture.Is (Category.Boden)) {
                // The new filter keeps Protagonist, Item and Rampe but drops Boden, so later floor
                // contacts stop happening.
                DisableBodenContact ();

            } else if (otherFixture.Is (Category.Protagonist)) {
                rampenCount++;
            }
        }

        void PlayAbprallSound ()
        {
            GameSound.PlayEffect ("sounds/sprung2");
        }

        void DisableBodenContact ()
        {				
            Body.FixtureList.SetFilterData (new b2Filter
            {
                categoryBits = (ushort)Category.Item,
                maskBits = (ushort)(Protagonist + Item + Rampe),
                groupIndex = 0
            });
        }
    }
}
