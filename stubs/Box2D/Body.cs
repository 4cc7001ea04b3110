// Stand-in for Box2D (Box2D.Dynamics: b2Body, b2BodyDef, b2BodyType, b2Fixture, b2FixtureDef, b2Filter), plain rigid bodies.
using System.Collections.Generic;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics.Contacts;
using Box2D.Dynamics.Joints;
using static Box2D.Common.b2Math;

namespace Box2D.Dynamics
{
    public enum b2BodyType
    {
        b2_staticBody,
        b2_kinematicBody,
        b2_dynamicBody
    }

    public class b2BodyDef
    {
        public b2BodyType type;
        public b2Vec2 position;
        public float angle;
        public b2Vec2 linearVelocity;
        public float angularVelocity;
        public bool fixedRotation;
        public bool active = true;
    }

    public struct b2Filter
    {
        public ushort categoryBits;
        public ushort maskBits;
        public short groupIndex;

        public b2Filter(ushort categoryBits, ushort maskBits, short groupIndex)
        {
            this.categoryBits = categoryBits;
            this.maskBits = maskBits;
            this.groupIndex = groupIndex;
        }
    }

    public class b2FixtureDef
    {
        public b2Shape shape;
        public float density;
        public float friction = 0.2f;
        public float restitution;
        public bool isSensor;
        public object userData;
        public b2Filter filter = new b2Filter(1, 0xFFFF, 0);
    }

    public class b2Fixture
    {
        internal readonly b2Body body;
        internal readonly b2Shape shape;
        internal readonly float density;
        internal readonly object userData;
        internal readonly int id;
        internal b2Filter filter;
        internal bool destroyed;

        // World geometry, refreshed when the body has moved: polygon vertices/normals (V null for a circle), circle centre/radius, AABB.
        internal b2Vec2[] V, N;
        internal b2Vec2 C;
        internal float R, x0, y0, x1, y1;
        private int version = -1;

        internal b2Fixture(b2Body body, b2FixtureDef def, int id)
        {
            this.body = body;
            this.id = id;
            shape = def.shape.Clone();
            density = def.density;
            userData = def.userData;
            filter = def.filter;
            Friction = def.friction;
            Restitution = def.restitution;
            IsSensor = def.isSensor;
        }

        public b2Body Body => body;
        public b2Filter Filter => filter;
        public float Friction { get; set; }
        public float Restitution { get; set; }
        public bool IsSensor { get; set; }

        // Contacts that the new filter no longer allows end at once (EndContact).
        public void SetFilterData(b2Filter filter)
        {
            this.filter = filter;
            body.world?.Prune();
        }

        internal void Sync()
        {
            if (version == body.version)
            {
                return;
            }
            version = body.version;
            var poly = shape as b2PolygonShape;
            if (poly == null)
            {
                C = body.pos;
                R = shape.Radius;
                x0 = C.x - R;
                y0 = C.y - R;
                x1 = C.x + R;
                y1 = C.y + R;
                return;
            }
            int n = poly.Vertices.Length;
            V = new b2Vec2[n];
            N = new b2Vec2[n];
            x0 = y0 = float.MaxValue;
            x1 = y1 = float.MinValue;
            for (int i = 0; i < n; i++)
            {
                V[i] = Add(body.pos, Rot(body.angle, poly.Vertices[i]));
                N[i] = Rot(body.angle, poly.Normals[i]);
                x0 = System.Math.Min(x0, V[i].x);
                y0 = System.Math.Min(y0, V[i].y);
                x1 = System.Math.Max(x1, V[i].x);
                y1 = System.Math.Max(y1, V[i].y);
            }
        }
    }

    public class b2Body
    {
        internal b2World world;
        internal readonly List<b2Fixture> fixtures = new List<b2Fixture>();
        internal readonly List<b2Contact> contacts = new List<b2Contact>();
        internal readonly List<b2Joint> joints = new List<b2Joint>();
        internal readonly b2BodyType type;
        internal b2Vec2 pos, vel, localCenter;
        internal float angle, angVel, mass;
        internal b2Sweep sweep;
        internal bool active, massSet;
        internal int version;

        internal b2Body(b2World world, b2BodyDef def)
        {
            this.world = world;
            type = def.type;
            pos = def.position;
            angle = def.angle;
            if (type != b2BodyType.b2_staticBody)
            {
                vel = def.linearVelocity;
                angVel = def.angularVelocity;
            }
            active = def.active;
            GravityScale = 1;
            ResetMass();
            sweep.c0 = sweep.c;
        }

        public b2Vec2 Position => pos;
        public float Angle => angle;
        public b2Vec2 WorldCenter => sweep.c;
        public b2Vec2 LinearVelocity => vel;
        public b2BodyType BodyType => type;
        public b2Sweep Sweep => sweep;
        public object UserData { get; set; }
        public float GravityScale { get; set; }
        public b2Fixture FixtureList => fixtures.Count > 0 ? fixtures[0] : null;
        /// <summary>
        /// Gives an edge for the first joint only, with no link to the others, unlike Box2D, whose
        /// joint edges chain through every joint of the body.
        /// </summary>
        public b2JointEdge JointList => joints.Count > 0 ? new b2JointEdge(joints[0]) : null;

        public float AngularVelocity
        {
            get => angVel;
            set => angVel = value;
        }

        // Density * area of the fixtures (1 when that is 0) until a caller sets it; a set value sticks.
        public float Mass
        {
            get => mass;
            set
            {
                mass = value;
                massSet = true;
            }
        }

        public b2ContactEdge ContactList
        {
            get
            {
                b2ContactEdge edge = null;
                foreach (var c in contacts)
                {
                    edge = new b2ContactEdge(c, edge);
                }
                return edge;
            }
        }

        internal bool IsDynamic => type == b2BodyType.b2_dynamicBody;
        internal float InvMass => IsDynamic && mass > 0 ? 1 / mass : 0;

        public b2Fixture CreateFixture(b2FixtureDef def)
        {
            var f = new b2Fixture(this, def, world == null ? 0 : world.nextId++);
            fixtures.Insert(0, f);
            ResetMass();
            return f;
        }

        public void DestroyFixture(b2Fixture fixture)
        {
            // A null fixture, a fixture of another body or one already removed is silently ignored
            // here, where Box2D asserts.
            if (fixture == null || fixture.body != this || !fixtures.Remove(fixture))
            {
                return;
            }
            fixture.destroyed = true;
            ResetMass();
            world?.Prune();
        }

        /// <summary>
        /// The point is ignored here, so an impulse never changes the angular velocity, and nothing
        /// wakes the body; Box2D adds the torque of the point's offset from the centre of mass.
        /// </summary>
        public void ApplyLinearImpulse(b2Vec2 impulse, b2Vec2 point)
        {
            vel = Add(vel, impulse * InvMass);
        }

        // An inactive body takes no part in stepping or contacts; deactivating ends its contacts (EndContact).
        public void SetActive(bool flag)
        {
            if (active != flag)
            {
                active = flag;
                world?.Prune();
            }
        }

        public void SetTransform(b2Vec2 position, float angle)
        {
            this.angle = angle;
            SetPosition(position);
            sweep.c0 = sweep.c;
        }

        internal void SetPosition(b2Vec2 p)
        {
            pos = p;
            sweep.c = Add(p, Rot(angle, localCenter));
            version++;
        }

        internal void SetCenter(b2Vec2 c)
        {
            sweep.c = c;
            pos = Sub(c, Rot(angle, localCenter));
            version++;
        }

        /// <summary>
        /// Sums only mass and centre of mass; no rotational inertia is computed, unlike Box2D's
        /// mass data.
        /// </summary>
        private void ResetMass()
        {
            float m = 0;
            var c = new b2Vec2(0, 0);
            if (IsDynamic)
            {
                foreach (var f in fixtures)
                {
                    float fm = f.density * f.shape.Area;
                    m += fm;
                    c = Add(c, f.shape.Centroid * fm);
                }
            }
            localCenter = m > 0 ? c * (1 / m) : new b2Vec2(0, 0);
            if (!massSet)
            {
                mass = IsDynamic && m <= 0 ? 1 : m;
            }
            SetPosition(pos);
        }
    }
}
