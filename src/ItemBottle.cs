/*
 * A throwable bottle that cannot be collected and instead shatters. A hard hit from a fast body or
 * a landing on the ground leads to BringToExplode. That method emits glass particles and spawns
 * three CCBottleSchrott pieces at the bottle's position and angle. It then marks the bottle for
 * destruction and, unless the bottle landed, releases its bonus items. Points are awarded in
 * NotCollected (35) and when a fast player breaks it (150); in the second case explodedInAir moves
 * the points display to where the bottle burst.
 */
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;
using System;

namespace FireFire
{
    public class ItemBottle : ItemFun
    {
        /// <summary>
        /// Set only when a fast player hit breaks the bottle; it switches PointsPosition to the
        /// current position.
        /// </summary>
        bool explodedInAir = false;

        public ItemBottle(params object[] bonusItems) : base(GameAssets.GetItem("Flasche-0"), WRS(1.1f), bonusItems)
        {
        }

        protected override void OnCreateBody(b2World world)
        {

            #region create body
            b2BodyDef bodyDef = new b2BodyDef();

            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));

            // Sideways speed within ±8.8 and vertical speed from -2 to 15, plus a fast random
            // spin.
            bodyDef.linearVelocity = new b2Vec2(CCRandom.GetRandomFloat(-8.8f,8.8f),CCRandom.GetRandomFloat(-2f,15f));
            bodyDef.angularVelocity = CCRandom.GetRandomFloat(-15.5f,15.5f);

            Body = world.CreateBody(bodyDef);
            // Without a body the bottle cannot interact, so it removes itself from its parent at
            // once.
            if (Body == null)
            {
                Parent.RemoveChild(this, true);
                return;
            }

            b2PolygonShape bodyShape = new b2PolygonShape();

            // A 0.26 by 1.2 box, since SetAsBox takes half extents.
            bodyShape.SetAsBox(0.13f, 0.6f);

            b2FixtureDef bodyFixtureDef = new b2FixtureDef();
            bodyFixtureDef.shape = bodyShape;
            bodyFixtureDef.density = 0.25f;
            bodyFixtureDef.friction = 0.7f;
            bodyFixtureDef.restitution = 0.15f;
            bodyFixtureDef.filter.categoryBits = (ushort)Category.Flasche;
            bodyFixtureDef.filter.maskBits = (ushort)(Category.Protagonist | Category.Boden | Category.Rampe | Category.Grenze | Category.Schrott);

            Body.CreateFixture(bodyFixtureDef);

            #endregion
        }

        protected override void AddedToScene()
        {
        }

        public override CCPoint PointsPosition
        {
            get
            {
                if (explodedInAir)
                    return Position;
                return base.PointsPosition;
            }
        }

        public override void Collected()
        {
            // uncollectable
        }

        public override void NotCollected()
        {
            LM.I.AddPunkte(35,this);
            BringToExplode();
            // Deactivating the body removes it from collision, so no later contact can explode the
            // bottle a second time.
            Body.SetActive(false);
        }


        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
        {
            // Ramps neither break the bottle nor play a sound.
            if (otherFixture.Is(Category.Rampe))
                return;
            
            if (otherFixture.Is(Category.Boden))
            {
                BringToExplodeOnBoden();
            }
            else if (otherFixture.Body != null)
            {
                // Uses the other body's speed, not the bottle's. A body moving at (10, -20) has a
                // vertical speed of 20, over the limit of 19, and breaks the bottle; one moving at
                // (10, -5) only causes a bang.
                var otherSpeedX = Math.Abs(otherFixture.Body.LinearVelocity.x);
                var otherSpeedY = Math.Abs(otherFixture.Body.LinearVelocity.y);
                // Borders never break the bottle, whatever their speed.
                if (!otherFixture.Is(Category.Grenze) && (otherSpeedY > 19 || otherSpeedX > 16))
                {
                    if (otherFixture.Is(Category.Protagonist))
                    {
                        explodedInAir = true;
                        LM.I.AddPunkte(150, this);
                    }
                    BringToExplode();
                }
                else
                    GameSound.PlayBang(14);
            }
        }

        void BringToExplodeOnBoden()
        {
            BringToExplode(true);
        }

        void BringToExplode(bool boden = false)
        {
            GameSound.PlayBang(11);

            CreateGlasSplitter();
            CreateSchrottTeile(boden);
            ReadyForDestroy = true;
            // Bonus items are released only for hits, not for a landing on the ground.
            if (!boden)
                GenerateBonusItemsAfterDestroy();
        }

        void CreateGlasSplitter()
        {
            CCParticleExplosion splitter = new CCParticleExplosion(Position);
            splitter.TotalParticles = 35;
            splitter.StartColor = new CCColor4F(224, 253, 255, 255);
            splitter.EndColor = new CCColor4F(224, 253, 255, 255);
            splitter.StartSize = 2;
            splitter.EndSize = 5;
            splitter.Life = 0.05f;
            splitter.Speed = 290;
            CCSpriteFrame sf = GameAssets.GetItem("Flasche-4");
            splitter.Texture = sf.Texture;
            splitter.TextureRect = sf.TextureRectInPixels;
            splitter.Scale = 0.85f;
            splitter.BlendFunc = CCBlendFunc.AlphaBlend;
            splitter.AutoRemoveOnFinish = true;
            // The particles are shown only when the shared explosion batch exists.
            if (CCFenster.WinExplBatch != null)
                CCFenster.WinExplBatch.AddChild(splitter);
        }

        void CreateSchrottTeile(bool onBoden)
        {
            var x = Position.X;
            var y = Position.Y;

            // Three points 21 scaled units apart along y, lowest first; they become pieces 1, 2
            // and 3 in that order.
            var ps = new CCPoint[]
            {
                new CCPoint(x, y + WMS(-21)),
                new CCPoint(x, y),
                new CCPoint(x, y + WMS(21)),
            };

            var i = 1;
            foreach (var p in ps)
            {
                try
                {
                    var item = new CCBottleSchrott(i, Body.Angle, p);
                    item.Scale = MyRefScale;
                    item.Position = p;
                    item.RotationX = RotationX;
                    item.RotationY = RotationY;
                    if (onBoden)
                        item.FadeOut(2, 10);
                    LM.I.Level.Movables.Add(item, -1);
                    // The number advances only after a piece has been added, so if one piece
                    // fails, the next point reuses its number.
                    i++;
                }
                catch (Exception)
                {

                }

            }
        }

        
    }
}
