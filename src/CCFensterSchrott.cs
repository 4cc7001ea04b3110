using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Ein Stück Fensterrahmen, das am kaputten Fenster hängt (kinematisch), bis es herunterfällt
    /// oder von einer Explosion weggeschleudert wird; danach verblasst es.
    /// </summary>
    public class CCFensterSchrott : CCFadebleSprite
    {
        private b2Vec2 startGeschwindigkeit;
        private float startDrehung;

        public CCFensterSchrott(CCSpriteFrame frame)
            : base(frame)
        {
            IsHanging = true;
        }

        public bool IsHanging { get; private set; }

        protected override void OnCreateBody(b2World world)
        {
            var bodyDef = new b2BodyDef();
            // Read when the body is built. A hanging piece is kinematic and stays put; a released
            // one is dynamic and starts with the stored velocity and spin.
            bodyDef.type = IsHanging ? b2BodyType.b2_kinematicBody : b2BodyType.b2_dynamicBody;
            bodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
            bodyDef.linearVelocity = startGeschwindigkeit;
            bodyDef.angularVelocity = startDrehung;
            Body = world.CreateBody(bodyDef);

            var shape = new b2PolygonShape();
            shape.SetAsBox(PtM(WMS(ContentSize.Width / 2)), PtM(WMS(ContentSize.Height / 2)));

            var fixture = new b2FixtureDef();
            fixture.shape = shape;
            fixture.density = 0.3f;
            fixture.friction = 0.6f;
            fixture.restitution = 0.3f;
            fixture.filter.categoryBits = (ushort)Category.Schrott;
            // Collides with the ground only.
            fixture.filter.maskBits = Boden;
            Body.CreateFixture(fixture);
        }

        /// <summary>
        /// Das Stück löst sich und fällt herunter.
        /// </summary>
        public void FlyDown()
        {
            LosLassen(new b2Vec2(CCRandom.GetRandomFloat(-0.5f, 0.5f), 0), CCRandom.GetRandomFloat(-1f, 1f));
        }

        /// <summary>
        /// Das Stück wird von einer Explosion weggeschleudert.
        /// </summary>
        public void FlyAwayImpulse()
        {
            LosLassen(new b2Vec2(CCRandom.GetRandomFloat(-8f, 8f), CCRandom.GetRandomFloat(3f, 9f)), CCRandom.GetRandomFloat(-8f, 8f));
        }

        private void LosLassen(b2Vec2 geschwindigkeit, float drehung)
        {
            // Release happens once, so FlyDown after FlyAwayImpulse, or a second Repair, changes
            // nothing.
            if (!IsHanging)
            {
                return;
            }

            IsHanging = false;
            startGeschwindigkeit = geschwindigkeit;
            startDrehung = drehung;

            // Der kinematische Körper wird (nach dem Physikschritt) durch einen dynamischen ersetzt
            ScheduleOnce(t =>
            {
                // Without a body yet, a later AddToWorld still builds the dynamic body, because
                // IsHanging is already false.
                if (Body != null)
                {
                    World.DestroyBody(Body);
                    Body = null;
                    AddToWorld(World);
                }
            }, 0);

            // Ready for destroy 4 s after release: 2 s delay plus 2 s fade.
            FadeOut(2, 2);
        }
    }
}
