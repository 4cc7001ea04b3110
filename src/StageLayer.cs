/*
 * Builds one level. The constructor picks the mission and assigns it to LM.I.Level, then creates
 * the Box2D world with street and side walls. It then adds the visual layers in z-order and hooks
 * every apartment's fire event. Each frame OnUpdate steps the physics, syncs the sprites and
 * destroys those marked ReadyForDestroy. KontaktListener passes Box2D contacts to the bodies'
 * owners. CleanupResourcen must run before the scene is replaced.
 */
using System.Linq;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Contacts;
using CocosSharp;

namespace FireFire
{
    /// <summary>
    /// Der Spiel-Layer eines Levels: Physikwelt, Hintergrund, Haus, bewegliche Objekte und Statusanzeige.
    /// </summary>
    public class StageLayer : StageLayerBase, IStage
    {
        private readonly MissionBase mission;

        public static CCScene GetScene(CCWindow mainWindow)
        {
            var scene = new CCScene(mainWindow);
            scene.AddChild(new StageLayer());
            return scene;
        }

        public StageLayer()
        {
            // Level 1 gets Mission1; every other level count gets MissionGeneric.
            mission = LM.I.LevelCount == 1 ? (MissionBase)new Mission1(this) : new MissionGeneric(this);
            // Assigned before anything else is built, because the items read the current level
            // through LM.I.Level.
            LM.I.Level = mission;

            // Gravity of 10 m/s² pointing down.
            World = new b2World(new b2Vec2(0, -10));
            World.SetContactListener(new KontaktListener());
            float breite = VisibleBoundsWorldspace.Size.Width;
            float hoehe = VisibleBoundsWorldspace.Size.Height;
            // Strasse unter der Rampe und unsichtbare Waende links und rechts
            CreateStaticBox(breite / 2, LeerAbstand() + WRS(50) - breite, breite, breite, Category.Boden);
            // Each wall is half a screen wide, just outside the screen, and spans from −hoehe to
            // 3·hoehe vertically: the left one covers x from −breite to 0, the right one breite to
            // 2·breite.
            CreateStaticBox(-breite / 2, hoehe, breite / 2, hoehe * 2, Category.Grenze);
            CreateStaticBox(breite * 1.5f, hoehe, breite / 2, hoehe * 2, Category.Grenze);

            AddChild(new LevelBackground(this), 0);
            Haus = new CCHaus(this, mission);
            foreach (var wohnung in mission.Wohnungen)
            {
                wohnung.FireStateChanged += FeuerStatusGeaendert;
            }

            // Static fields, so CCFenster and CCFunken always use the batches of the most recently
            // built layer.
            CCFenster.WinExplBatch = new CCParticleBatchNode(GameAssets.GetItem("Scherbe").Texture, 500);
            AddChild(CCFenster.WinExplBatch, 20);
            Movables = new MovablesSpriteBatch();
            // Z-order: window shards 20, Movables 100, sparks 110, Movables2 700, status layer
            // 1000 on top.
            AddChild(Movables, 100);
            CCFunken.FireBatch = new CCParticleBatchNode(GameAssets.Funken.Texture, 500);
            AddChild(CCFunken.FireBatch, 110);
            Movables2 = new MovablesSpriteBatch();
            AddChild(Movables2, 700);
            StatusLayer = new GameStatusLayer(this);
            AddChild(StatusLayer, 1000);
        }

        public b2World World { get; private set; }
        public MovablesSpriteBatch Movables { get; private set; }
        public MovablesSpriteBatch Movables2 { get; private set; }
        public GameStatusLayer StatusLayer { get; private set; }
        public WetterManager Wetter { get; set; }
        public CCHaus Haus { get; private set; }

        /// <summary>
        /// Leerer Abstand unter der 1200x1800 Referenz-Stage auf hoeheren Bildschirmen.
        /// </summary>
        public float LeerAbstand()
        {
            // Splits the extra height evenly above and below: height 2000 with ReferenzScale 1
            // gives (2000 − 1800) / 2 = 100.
            return (VisibleBoundsWorldspace.Size.Height - 1800 * ReferenzScale) / 2;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            // The mission starts only once the layer is attached to its scene.
            mission.BeginGame();
        }

        protected override void OnUpdate()
        {
            // Fixed 1/60 s step with 8 velocity and 3 position iterations, whatever the real frame
            // time.
            World.Step(1 / 60f, 8, 3);
            Movables.UpdateTransformByPhysics();
            Movables2.UpdateTransformByPhysics();
            // Loops over a copy, so changes to Children during Destroy don't disturb the loop.
            foreach (var sprite in Children.OfType<CCPhysicsSprite>().ToList())
            {
                sprite.UpdateTransformByPhysics();
                if (sprite.ReadyForDestroy)
                    sprite.Destroy();
            }
        }

        /// <summary>
        /// Beendet, was das Level gestartet hat (Wetter, Musik, Feuer), bevor die Szene ersetzt wird.
        /// </summary>
        public void CleanupResourcen()
        {
            // Wetter is set from outside and may never have been assigned.
            if (Wetter != null)
                Wetter.Dispose();
            mission.BackgroundMusic.Stop();
            foreach (var wohnung in mission.Wohnungen)
            {
                // Stops every callback each apartment has scheduled, so no fire keeps running
                // after the level ends.
                wohnung.UnscheduleAll();
            }
        }

        void FeuerStatusGeaendert(WohnungEventArgs args)
        {
            args.BurningWindowsCount = mission.GetWohnungen(WSelector.Burning).Count;
            // With four of four apartments burning this is true; with no apartments, 0 == 0 also
            // gives true.
            args.IsEverythingBurning = args.BurningWindowsCount == mission.Wohnungen.Count;
            mission.OnFireStateChanged(args);
        }

        void CreateStaticBox(float x, float y, float halbeBreite, float halbeHoehe, Category category)
        {
            var bodyDef = new b2BodyDef();
            bodyDef.type = b2BodyType.b2_staticBody;
            // Positions and sizes come in points and are divided by PTM_RATIO to get Box2D metres.
            bodyDef.position = new b2Vec2(x / Phys.PTM_RATIO, y / Phys.PTM_RATIO);
            var shape = new b2PolygonShape();
            shape.SetAsBox(halbeBreite / Phys.PTM_RATIO, halbeHoehe / Phys.PTM_RATIO);
            var fixture = new b2FixtureDef();
            fixture.shape = shape;
            fixture.friction = 0.5f;
            fixture.filter.categoryBits = (ushort)category;
            // The mask Alles lets these boxes collide with every category.
            fixture.filter.maskBits = (ushort)Category.Alles;
            World.CreateBody(bodyDef).CreateFixture(fixture);
        }

        /// <summary>
        /// Leitet die Kontakte an beide Koerper weiter, der eigene Fixture zuerst.
        /// </summary>
        class KontaktListener : b2ContactListener
        {
            /// <summary>
            /// Each side is called with its own fixture first; bodies whose UserData isn't
            /// IColapsable are skipped.
            /// </summary>
            public override void BeginContact(b2Contact contact)
            {
                var a = contact.GetFixtureA();
                var b = contact.GetFixtureB();
                (a.Body.UserData as IColapsable)?.OnBeginContact(a, b, contact);
                (b.Body.UserData as IColapsable)?.OnBeginContact(b, a, contact);
            }

            public override void EndContact(b2Contact contact)
            {
                var a = contact.GetFixtureA();
                var b = contact.GetFixtureB();
                (a.Body.UserData as IColapsable)?.OnEndContact(a, b, contact);
                (b.Body.UserData as IColapsable)?.OnEndContact(b, a, contact);
            }
        }
    }
}
