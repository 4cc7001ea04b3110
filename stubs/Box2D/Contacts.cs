// Stand-in for Box2D (Box2D.Dynamics.Contacts: b2Contact, b2ContactEdge), one contact per touching fixture pair.
using Box2D.Dynamics;

namespace Box2D.Dynamics.Contacts
{
    public class b2Contact
    {
        internal readonly b2Fixture a, b;
        internal bool reported;
        internal int stamp;
        internal Box2D.Common.b2Vec2 va, vb; // the bodies' speeds when the touch began (before the push-out)

        internal b2Contact(b2Fixture a, b2Fixture b)
        {
            this.a = a;
            this.b = b;
            va = a.Body.LinearVelocity;
            vb = b.Body.LinearVelocity;
        }

        public b2Fixture GetFixtureA() => a;
        public b2Fixture GetFixtureB() => b;
    }

    public class b2ContactEdge
    {
        internal b2ContactEdge(b2Contact contact, b2ContactEdge next)
        {
            Contact = contact;
            Next = next;
        }

        public b2Contact Contact { get; }
        public b2ContactEdge Next { get; }
    }
}
