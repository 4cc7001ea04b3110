// Stand-in for Box2D (Box2D.Dynamics: b2World, b2ContactListener); extra members for StageLayer: b2World(b2Vec2 gravity), SetContactListener, Step.
using System;
using System.Collections.Generic;
using Box2D.Collision;
using Box2D.Common;
using Box2D.Dynamics.Contacts;
using Box2D.Dynamics.Joints;
using static Box2D.Common.b2Math;

namespace Box2D.Dynamics
{
    public class b2ContactListener
    {
        public virtual void BeginContact(b2Contact contact)
        {
        }

        public virtual void EndContact(b2Contact contact)
        {
        }
    }

    // Step: integrate (in sub-steps against tunnelling), carry jointed bodies, find touching pairs, push dynamic bodies
    // out of solid contacts. Begin/End events are queued and delivered after the step (changes made outside a step deliver
    // their EndContact at once), so listeners may change the world; a queued Begin is dropped if the pair became invalid.
    public class b2World
    {
        private const float RestitutionThreshold = 1f;
        private const float MaxSubStepMove = 0.05f;
        private readonly b2Vec2 gravity;
        private readonly List<b2Body> bodies = new List<b2Body>();
        private readonly List<b2Joint> joints = new List<b2Joint>();
        private readonly List<b2Contact> contacts = new List<b2Contact>();
        private readonly Dictionary<long, b2Contact> byPair = new Dictionary<long, b2Contact>();
        private readonly List<(b2Contact contact, bool begin)> events = new List<(b2Contact, bool)>();
        private b2ContactListener listener;
        private bool dispatching;
        private int stamp;
        internal int nextId;

        public b2World(b2Vec2 gravity)
        {
            this.gravity = gravity;
        }

        public void SetContactListener(b2ContactListener listener)
        {
            this.listener = listener;
        }

        public b2Body CreateBody(b2BodyDef def)
        {
            var body = new b2Body(this, def);
            bodies.Add(body);
            return body;
        }

        public void DestroyBody(b2Body body)
        {
            if (body == null || body.world != this)
            {
                return;
            }
            foreach (var j in body.joints.ToArray())
            {
                DestroyJoint(j);
            }
            foreach (var f in body.fixtures)
            {
                f.destroyed = true;
            }
            bodies.Remove(body);
            body.world = null;
            Prune();
        }

        public b2Joint CreateJoint(b2JointDef def)
        {
            if (def.BodyA == null || def.BodyB == null || def.BodyA == def.BodyB)
            {
                throw new ArgumentException("b2World.CreateJoint: needs two different bodies");
            }
            var j = def.Create();
            j.a = def.BodyA;
            j.b = def.BodyB;
            j.collideConnected = def.CollideConnected;
            joints.Add(j);
            j.a.joints.Insert(0, j);
            j.b.joints.Insert(0, j);
            Prune();
            return j;
        }

        // Harmless on a joint that is already gone.
        public void DestroyJoint(b2Joint joint)
        {
            if (joint == null || joint.destroyed)
            {
                return;
            }
            joint.destroyed = true;
            joints.Remove(joint);
            joint.a.joints.Remove(joint);
            joint.b.joints.Remove(joint);
        }

        /// <summary>
        /// The velocityIterations and positionIterations arguments are ignored here, while Box2D
        /// uses them as solver iteration counts. This stub instead splits the step into at most 8
        /// sub-steps, so that no body should move more than MaxSubStepMove in one sub-step. For
        /// example, a largest move of 0.12 gives 1 + (int)2.4 = 3 sub-steps.
        /// </summary>
        public void Step(float timeStep, int velocityIterations, int positionIterations)
        {
            if (timeStep > 0)
            {
                float move = 0;
                foreach (var b in bodies)
                {
                    b.sweep.c0 = b.sweep.c;
                    if (b.active && b.type != b2BodyType.b2_staticBody)
                    {
                        float fall = b.IsDynamic ? Len(gravity) * Math.Abs(b.GravityScale) * timeStep : 0;
                        move = Math.Max(move, (Len(b.vel) + fall) * timeStep);
                    }
                }
                int n = Math.Min(8, 1 + (int)(move / MaxSubStepMove));
                for (int i = 0; i < n; i++)
                {
                    Integrate(timeStep / n);
                    SolveJoints();
                    Collide();
                }
            }
            Flush();
        }

        private void Integrate(float h)
        {
            foreach (var b in bodies)
            {
                if (!b.active || b.type == b2BodyType.b2_staticBody)
                {
                    continue;
                }
                if (b.IsDynamic)
                {
                    b.vel = Add(b.vel, gravity * (b.GravityScale * h));
                }
                b.angle += b.angVel * h;
                b.SetCenter(Add(b.sweep.c, b.vel * h));
            }
        }

        // Body B follows body A (or A follows B when only A is dynamic): the anchors meet, a weld also keeps the angle.
        private void SolveJoints()
        {
            foreach (var j in joints)
            {
                if (!j.a.active || !j.b.active)
                {
                    continue;
                }
                if (j.b.IsDynamic)
                {
                    Carry(j, j.a, j.b, j.anchorA, j.anchorB);
                }
                else if (j.a.IsDynamic)
                {
                    Carry(j, j.b, j.a, j.anchorB, j.anchorA);
                }
            }
        }

        private static void Carry(b2Joint j, b2Body lead, b2Body follower, b2Vec2 leadAnchor, b2Vec2 followerAnchor)
        {
            if (j.LocksAngle)
            {
                follower.angle = lead.angle;
                follower.angVel = lead.angVel;
            }
            var anchor = Add(lead.pos, Rot(lead.angle, leadAnchor));
            follower.SetPosition(Sub(anchor, Rot(follower.angle, followerAnchor)));
            var at = j.LocksAngle ? follower.sweep.c : anchor;
            follower.vel = Add(lead.vel, Perp(Sub(at, lead.sweep.c)) * lead.angVel);
        }

        private void Collide()
        {
            stamp++;
            for (int i = 0; i < bodies.Count; i++)
            {
                for (int k = i + 1; k < bodies.Count; k++)
                {
                    b2Body a = bodies[i], b = bodies[k];
                    if (!a.active || !b.active || (!a.IsDynamic && !b.IsDynamic))
                    {
                        continue;
                    }
                    foreach (var fa in a.fixtures)
                    {
                        foreach (var fb in b.fixtures)
                        {
                            CollidePair(fa, fb);
                        }
                    }
                }
            }
            foreach (var c in contacts.ToArray())
            {
                if (c.stamp != stamp)
                {
                    Remove(c);
                }
            }
        }

        private void CollidePair(b2Fixture fa, b2Fixture fb)
        {
            if (!Pairable(fa, fb))
            {
                return;
            }
            fa.Sync();
            fb.Sync();
            float s = b2Collide.Slop;
            if (fa.x0 > fb.x1 + s || fb.x0 > fa.x1 + s || fa.y0 > fb.y1 + s || fb.y0 > fa.y1 + s)
            {
                return;
            }
            if (!b2Collide.Test(fa, fb, out var n, out var depth))
            {
                return;
            }
            long key = ((long)Math.Min(fa.id, fb.id) << 32) | (uint)Math.Max(fa.id, fb.id);
            if (!byPair.TryGetValue(key, out var c))
            {
                c = new b2Contact(fa, fb);
                byPair[key] = c;
                contacts.Add(c);
                fa.body.contacts.Add(c);
                fb.body.contacts.Add(c);
                events.Add((c, true));
            }
            c.stamp = stamp;
            if (!fa.IsSensor && !fb.IsSensor)
            {
                Resolve(fa, fb, n, depth);
            }
        }

        // Push the dynamic body (or both, by inverse mass) out along n (A to B), reflect the approaching normal speed by
        // the larger restitution, take tangential speed off up to friction * normal impulse, and calm the spin a little.
        private static void Resolve(b2Fixture fa, b2Fixture fb, b2Vec2 n, float depth)
        {
            b2Body a = fa.body, b = fb.body;
            float ia = a.InvMass, ib = b.InvMass, sum = ia + ib;
            if (sum <= 0)
            {
                return;
            }
            // The whole overlap is removed in one go here. Box2D corrects only part of it per step
            // through its position iterations and leaves a small slop.
            if (depth > 0)
            {
                if (ia > 0)
                {
                    a.SetCenter(Sub(a.sweep.c, n * (depth * ia / sum)));
                }
                if (ib > 0)
                {
                    b.SetCenter(Add(b.sweep.c, n * (depth * ib / sum)));
                }
            }
            float vn = Dot(Sub(b.vel, a.vel), n);
            if (vn >= 0)
            {
                return;
            }
            float e = -vn > RestitutionThreshold ? Math.Max(fa.Restitution, fb.Restitution) : 0;
            float jn = -(1 + e) * vn / sum;
            a.vel = Sub(a.vel, n * (jn * ia));
            b.vel = Add(b.vel, n * (jn * ib));
            var t = Perp(n);
            float mu = (float)Math.Sqrt(fa.Friction * fb.Friction);
            float jt = Math.Clamp(-Dot(Sub(b.vel, a.vel), t) / sum, -mu * jn, mu * jn);
            a.vel = Sub(a.vel, t * (jt * ia));
            b.vel = Add(b.vel, t * (jt * ib));
            // Contacts never change spin through contact points here; the spin is only damped.
            // Box2D applies angular impulses at each contact point.
            if (ia > 0)
            {
                a.angVel *= 0.9f;
            }
            if (ib > 0)
            {
                b.angVel *= 0.9f;
            }
        }

        private bool Pairable(b2Fixture fa, b2Fixture fb)
        {
            b2Body a = fa.body, b = fb.body;
            if (fa.destroyed || fb.destroyed || a == b || a.world != this || b.world != this || !a.active || !b.active
                || (!a.IsDynamic && !b.IsDynamic))
            {
                return false;
            }
            b2Filter x = fa.filter, y = fb.filter;
            if (x.groupIndex != 0 && x.groupIndex == y.groupIndex)
            {
                return x.groupIndex > 0;
            }
            if ((x.categoryBits & y.maskBits) == 0 || (y.categoryBits & x.maskBits) == 0)
            {
                return false;
            }
            foreach (var j in a.joints)
            {
                if (!j.collideConnected && (j.a == b || j.b == b))
                {
                    return false;
                }
            }
            return true;
        }

        // Ends every live contact that is no longer allowed (inactive or destroyed body, destroyed fixture, filter, joint).
        internal void Prune()
        {
            foreach (var c in contacts.ToArray())
            {
                if (!Pairable(c.a, c.b))
                {
                    Remove(c);
                }
            }
            Flush();
        }

        private void Remove(b2Contact c)
        {
            contacts.Remove(c);
            byPair.Remove(((long)Math.Min(c.a.id, c.b.id) << 32) | (uint)Math.Max(c.a.id, c.b.id));
            c.a.body.contacts.Remove(c);
            c.b.body.contacts.Remove(c);
            events.Add((c, false));
        }

        /// <summary>
        /// Box2D calls BeginContact and EndContact during Step while the world is locked against
        /// creating and destroying bodies. This queue, delivered after the step, is what lets
        /// listeners here change the world.
        /// </summary>
        private void Flush()
        {
            if (dispatching)
            {
                return;
            }
            dispatching = true;
            try
            {
                for (int i = 0; i < events.Count; i++)
                {
                    var c = events[i].contact;
                    if (events[i].begin)
                    {
                        if (!c.reported && Pairable(c.a, c.b))
                        {
                            c.reported = true;
                            // As in Box2D, BeginContact comes before the solver: it sees the speeds of the moment of touching.
                            b2Body a = c.a.body, b = c.b.body;
                            b2Vec2 da = Sub(a.vel, c.va), db = Sub(b.vel, c.vb);
                            a.vel = c.va;
                            b.vel = c.vb;
                            listener?.BeginContact(c);
                            a.vel = Add(a.vel, da);
                            b.vel = Add(b.vel, db);
                        }
                    }
                    else if (c.reported)
                    {
                        c.reported = false;
                        listener?.EndContact(c);
                    }
                }
            }
            finally
            {
                events.Clear();
                dispatching = false;
            }
        }
    }
}
