/*
 * A falling turbine wreck that cannot be collected and explodes when it lands or is missed.
 * Generate places it above the top centre of the window and adds it to the level. The constructor
 * prepares its engine sound and a flame particle system, AddedToScene starts the sound, and
 * UpdateTransformByPhysics moves the flame along with the body on each update. BringToExplode
 * stops the sound and shows smoke and fire particles. When the turbine is missed, it also breaks
 * the windows of a random apartment and its neighbours, and Destroy removes the flame, which lives
 * in a separate particle batch.
 */
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using CocosSharp;
using FireFire.UI;

namespace FireFire
{
    public class ItemTurbine : ItemFun
    {
        /// <summary>
        /// Not a child of the turbine, so its position and rotation are copied over in
        /// UpdateTransformByPhysics.
        /// </summary>
        public readonly CCParticleSun Fire;
        OsSound sound;
        
        public static void Generate()
        {
            float x = LM.I.MainWindow.WindowSizeInPixels.Width / 2;
            // Starts WRS(500) above the top edge of the window so it falls into view.
            float y = LM.I.MainWindow.WindowSizeInPixels.Height + WRS(500);

            var item = new ItemTurbine(x, y);
            LM.I.Level.Movables.Add(item, 0);
        }

        private ItemTurbine(float x, float y) : base(GameAssets.GetItem("Turbine"), WRS(1.2f))
        {
            sound = new OsSound("PlaneFly");
            Position = new CCPoint(x, y);
            Fire = new CCParticleSun(new CCPoint(WRS(30), WRS(40)));
            Fire.Life = 0.1f;
            Fire.TotalParticles = 20;
            Fire.Speed = 100;
            Fire.EmissionRate = 100;
            Fire.EndSize = 40.5f;
            Fire.StartSize = 20.5f;
            Fire.Scale = 1.65f;
            // The flame is attached only if the fire batch exists; otherwise it has no parent and
            // Destroy skips removing it.
            if (CCFunken.FireBatch != null)
                CCFunken.FireBatch.AddChild(Fire);
        }

        protected override void OnCreateBody(b2World world)
        {
            b2BodyDef bodyDef = new b2BodyDef();

            bodyDef.type = b2BodyType.b2_dynamicBody;
            bodyDef.position = new b2Vec2(PtM(Position.X), PtM(Position.Y));

            bodyDef.linearVelocity = new b2Vec2(CCRandom.Next(-4, 4), CCRandom.Next(-6, 0));
            bodyDef.angularVelocity = CCRandom.Next(-14, 14);

            Body = world.CreateBody(bodyDef);

            b2PolygonShape bodyShape = new b2PolygonShape();

            // has to be done counter-clockwise 
            var vecs = new b2Vec2[14];
            // Fourteen vertices tracing the turbine outline in counter-clockwise order.
            vecs[0].Set(0, 0.66f);
            vecs[1].Set(-0.68f, 0.66f);
            vecs[2].Set(-1.14f, 0.46f);
            vecs[3].Set(-1.3f, 0.08f);
            vecs[4].Set(-1.22f, -0.5f);
            vecs[5].Set(-0.88f, -0.82f);
            vecs[6].Set(0, -0.78f);
            vecs[7].Set(0.66f, -0.66f);
            vecs[8].Set(0.9f, -0.4f);
            vecs[9].Set(1.32f, -0.18f);
            vecs[10].Set(1.26f, 0.32f);
            vecs[11].Set(1.06f, 0.72f);
            vecs[12].Set(0.9f, 0.72f);
            vecs[13].Set(0.78f, 0.8f);

            bodyShape.Set(vecs, 14);

            b2FixtureDef bodyFixtureDef = new b2FixtureDef();
            bodyFixtureDef.shape = bodyShape;
            bodyFixtureDef.density = 0.5f;
            bodyFixtureDef.friction = 0.8f;
            bodyFixtureDef.restitution = 0.2f;
            bodyFixtureDef.filter.categoryBits = (ushort)Category.Schrott;
            // Scrap category that collides with the player, ground, TheSon and other scrap; ramps
            // and borders are left out of the mask, so the turbine passes through them.
            bodyFixtureDef.filter.maskBits = (ushort)(Category.Protagonist | Category.Boden | Category.TheSon | Category.Schrott);
            


            Body.CreateFixture(bodyFixtureDef);

            // Set after the fixture because creating a fixture recomputes mass from density; this
            // fixes the mass at 1 whatever the polygon's area.
            Body.Mass = 1f;
        }

        protected override void AddedToScene()
        {
            sound.Play();
        }

        public override void UpdateTransformByPhysics()
        {
            base.UpdateTransformByPhysics();
            if (Body != null)
            {
                // The flame sits WRS(50) to the left of the turbine; this offset does not turn
                // with the body.
                Fire.Position = new CCPoint(Position.X - WRS(50), Position.Y);
                // Box2D angles are counter-clockwise radians and node Rotation is clockwise
                // degrees, hence the conversion and the sign flip.
                Fire.Rotation = CCMacros.CCRadiansToDegrees(Body.Angle) * -1;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            if (Fire.Parent != null)
            {
                Fire.StopSystem();
                Fire.Parent.RemoveChild(Fire,true);
            }
        }

        public override void Collected()
        {
            // uncollectable
        }

        public override void NotCollected()
        {
            BringToExplode();
            Refilter(Category.Schrott, Category.Nichts);

            // A random apartment stands for where the turbine came down; it and every one of its
            // neighbours lose their windows.
            CCWohnung getroffen = LM.I.Level.GetZufallWohnung();
            foreach (var w in getroffen.Nachbarn)
            {
                w.Fenster.Break();
            }
            getroffen.Fenster.Break();
        }

        public override void OnBeginContact(b2Fixture myFixture, b2Fixture otherFixture, Box2D.Dynamics.Contacts.b2Contact contact)
        {
            if (otherFixture.Is(Category.Rampe))
                return;

            // A ground contact explodes the turbine and changes its collision filter through
            // Refilter.
            if (IsGroundContact(otherFixture))
            {
                BringToExplode();
                Refilter(Category.Schrott, Category.Nichts);
            }
        }

        void BringToExplode()
        {
            // The engine sound is stopped only while it is still playing.
            if (sound.IsPlaying)
            {
                sound.Stop();
                
            }
            ShowExplosionSplitter();
            GameSound.PlayBang(8);
            FireSound.PlayExplosion();


        }

        protected void ShowExplosionSplitter()
        {
            var splitter = new CCParticleExplosion(Position);
            // 150 black particles textured with the burn-hole frame form a smoke burst, shown only
            // if the explosion batch exists.
            splitter.TotalParticles = 150;
            splitter.StartColor = new CCColor4F(0, 0, 0, 255);
            splitter.EndColor = new CCColor4F(0, 0, 0, 255);
            splitter.StartSize = 5;
            splitter.EndSize = 10;
            splitter.Life = 0.05f;
            splitter.Speed = 290;
            CCSpriteFrame sf = GameAssets.GetItem("Brandloch");
            splitter.Texture = sf.Texture;
            splitter.TextureRect = sf.TextureRectInPixels;
            splitter.Scale = 0.85f;
            splitter.AutoRemoveOnFinish = true;
            if (CCFenster.WinExplBatch != null)
                CCFenster.WinExplBatch.AddChild(splitter);


            // Fire at the same point, lasting 0.9 seconds and removed automatically, placed on the
            // level layer at z-order 209.
            var fire = new CCParticleFire(Position);
            fire.Life = 1f;
            fire.TotalParticles = 50;
            fire.Speed = 100;
            fire.EmissionRate = 100;
            fire.EndSize = 40.5f;
            fire.StartSize = 20.5f;
            fire.Scale = 1.5f;
            fire.Speed = 140;
            fire.EmissionRate = 100;
            fire.AutoRemoveOnFinish = true;
            fire.Position = Position;
            fire.Duration = 0.9f;
            LM.I.Level.Layer.AddChild(fire, 209);
        }


    }
}
