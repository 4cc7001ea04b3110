using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Ein Funke, der aus einem brennenden Fenster fliegt. Solange er brennt, zündet er eine
    /// andere Wohnung an, deren offenes oder kaputtes Fenster er trifft; auf der Straße erlischt er.
    /// </summary>
    public class CCFunken : CCFadebleSprite
    {
        /// <summary>
        /// Batch der Feuerpartikel (vom StageLayer gesetzt).
        /// </summary>
        public static CCParticleBatchNode FireBatch;

        private CCParticleSun feuer;

        public CCFunken(CCPoint position)
            : base(GameAssets.Funken)
        {
            Position = position;
        }

        /// <summary>
        /// Die Wohnung, aus der der Funke kommt.
        /// </summary>
        public CCWohnung Ursprung { get; set; }

        /// <summary>
        /// Funke einer Explosion: fliegt schneller und weiter.
        /// </summary>
        public bool IsTurbo { get; set; }

        /// <summary>
        /// Nur ein brennender Funke zündet an.
        /// </summary>
        public bool IsBurning { get; set; }

        protected override void OnCreateBody(b2World world)
        {
            // Turbo doubles both components: x -10 to 10, y 2 to 14.
            var tempo = IsTurbo ? 2f : 1f;
            var bodyDef = new b2BodyDef();
            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));
            bodyDef.linearVelocity = new b2Vec2(
                CCRandom.GetRandomFloat(-5f, 5f) * tempo,
                CCRandom.GetRandomFloat(1f, 7f) * tempo);
            Body = world.CreateBody(bodyDef);

            var shape = new b2CircleShape();
            shape.Radius = PtM(WMS(ContentSize.Width / 4));

            // Die Wohnungen nehmen nur Grenze und Protagonist wahr: der Funke ist "Grenze", damit er
            // in keine Helden-Logik geraet. Er beruehrt nur Strasse und Fenster (keine Funken, Helden,
            // Items, Rampe oder Waende; seitlich fliegt er aus dem Bild).
            var fixture = new b2FixtureDef();
            fixture.shape = shape;
            fixture.density = 0.1f;
            fixture.friction = 0.8f;
            fixture.restitution = 0.3f;
            fixture.filter.categoryBits = (ushort)Category.Grenze;
            fixture.filter.maskBits = (ushort)(Category.Boden | Category.Fenster);
            Body.CreateFixture(fixture);

            // IsBurning must be set before the body is created; only a burning spark gets
            // particles, the others are drawn dark grey.
            if (IsBurning)
            {
                feuer = new CCParticleSun(Position);
                feuer.TotalParticles = 12;
                feuer.Life = 0.15f;
                feuer.Speed = 20;
                feuer.StartSize = WMS(14);
                feuer.EndSize = WMS(4);
                feuer.Texture = GameAssets.Funken.Texture;
                feuer.TextureRect = GameAssets.Funken.TextureRectInPixels;
                // Without FireBatch the spark flies with no visible flame.
                if (FireBatch != null)
                {
                    FireBatch.AddChild(feuer);
                }
            }
            else
            {
                Color = CCColor3B.DarkGray;
            }
        }

        public override void UpdateTransformByPhysics()
        {
            base.UpdateTransformByPhysics();
            if (feuer != null)
            {
                // The particles are not a child of the spark, so they are moved along by hand.
                feuer.Position = Position;
            }
        }

        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, b2Contact contact)
        {
            // A spark that reaches the street goes out and fades within 1 s, whether burning or
            // not.
            if (IsGroundContact(otherFixture))
            {
                Erloeschen();
                FadeOut(1);
                return;
            }

            // CCWohnung selbst reagiert nur auf Helden: das Anzünden macht der Funke
            var wohnung = otherFixture.Body.UserData as CCWohnung;
            // Its own flat, a flat that is already burning and flats not set as inflammable by
            // sparks are skipped. Since the spark goes out here, it ignites at most one flat.
            if (IsBurning && wohnung != null && wohnung != Ursprung &&
                !wohnung.IsBurning && wohnung.Settings.IsInflamebleByFunken)
            {
                wohnung.Burn();
                Erloeschen();
                FadeOut(0.3f);
            }
        }

        private void Erloeschen()
        {
            // Once out, the spark may keep flying but never ignites again. Its colour stays
            // unchanged.
            IsBurning = false;
            if (feuer != null)
            {
                feuer.StopSystem();
            }
        }

        /// <summary>
        /// The particles live in FireBatch, not under the spark, so they must be removed
        /// separately.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            if (feuer != null && feuer.Parent != null)
            {
                feuer.Parent.RemoveChild(feuer, true);
            }
        }
    }
}
