/*
 * Draws a cloud that drifts straight across the level and flags itself for removal once it has
 * left the visible width. The constructor fixes the texture, direction and signed speed.
 * AddedToScene places the sprite just outside the edge it enters from, and OnCreateBody turns that
 * position into a gravity-free Box2D body moving at constant velocity. On each physics update,
 * UpdateTransformByPhysics checks whether the cloud is past the opposite edge.
 */
using CocosSharp;
using System;
using Box2D.Dynamics;
using Box2D.Common;
using Box2D.Collision.Shapes;

namespace FireFire
{
    public class CCWolke : CCFadebleSprite
    {
        private readonly CCWolkeRichtung flugRichtung;
        private readonly float speed;
        private float y;

        public CCWolke(float y, float speed, CCWolkeTyp typ = CCWolkeTyp.Hell, CCWolkeRichtung richtung = CCWolkeRichtung.Links)
            : base(GameAssets.GetItem("Wolke-" + typ))
        {
            Scale = 1.6f;
            BlendFunc = CCBlendFunc.NonPremultiplied;
            AnchorPoint = CCPoint.AnchorLowerLeft;
            flugRichtung = richtung;
            this.y = y;
            // Speed arrives positive and gets its sign here: with Links a speed of 0.8 becomes
            // -0.8, so the body moves toward smaller x.
            this.speed = speed * (richtung == CCWolkeRichtung.Links ? -1 : 1);
        }

        protected override void AddedToScene()
        {
            // x wird je nach Wander-Richtung einmalig gesetzt
            if (flugRichtung == CCWolkeRichtung.Links)
            {
                // A cloud moving left starts 5 points beyond the layer's right edge. A cloud
                // moving right starts its own scaled width plus 5 points left of zero. Either way
                // it enters fully hidden.
                Position = new CCPoint(LM.I.Level.Layer.ScaledContentSize.Width + 5, y);
            }
            else
            {
                Position = new CCPoint(-ScaledContentSize.Width - 5, y);
            }
        }

        protected override void OnCreateBody(b2World world)
        {
            // Physik body für wölkchen erstellen
            b2BodyDef pBodyDef = new b2BodyDef();
            pBodyDef.type = b2BodyType.b2_dynamicBody;
            pBodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
            // The horizontal velocity is the signed speed; with gravity off and no collisions it
            // stays constant.
            pBodyDef.linearVelocity = new b2Vec2(speed, 0);
            Body = world.CreateBody(pBodyDef);

            // Körper mit FixtureDef, PolygonShape erstellen
            b2PolygonShape pShapeTest = new b2PolygonShape();
            pShapeTest.SetAsBox(1f, 0.3f);

            b2FixtureDef pFixtureDef = new b2FixtureDef();
            pFixtureDef.shape = pShapeTest;
            pFixtureDef.density = 0.5f;
            pFixtureDef.friction = 0.8f;
            pFixtureDef.restitution = 0.05f;
            pFixtureDef.filter.categoryBits = 0;   // kollidiert mit nichts, anderen wölken überlagern sich
            pFixtureDef.filter.maskBits = 0;
            Body.CreateFixture(pFixtureDef);

            Body.GravityScale = 0;
        }

        public override void UpdateTransformByPhysics()
        {
            base.UpdateTransformByPhysics();
            if (Body != null)
            {
                // Both exits use a 20-point margin, and the left test also subtracts the cloud's
                // own world width, so the sprite is completely out of view before it is flagged.
                bool outLeft = Position.X < -(BoundingBoxTransformedToWorld.Size.Width + 20);
                bool outRight = Position.X > LM.I.Level.Layer.ScaledContentSize.Width + 20;
                if (outLeft || outRight)
                {
                    ReadyForDestroy = true;
                    System.Console.WriteLine("Wolke removed! " + DateTime.Now);
                    System.Console.WriteLine("Wolke Position: " + Position);
                }
            }
        }
    }
}
