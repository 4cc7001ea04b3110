// Stand-in for Box2D (Box2D.Dynamics.Joints: weld and revolute joints that carry body B with body A at the anchors).
using Box2D.Common;
using Box2D.Dynamics;

namespace Box2D.Dynamics.Joints
{
    public abstract class b2Joint
    {
        internal b2Body a, b;
        internal b2Vec2 anchorA, anchorB;
        internal bool collideConnected, destroyed;

        internal virtual bool LocksAngle => false;

        public b2Body GetBodyA() => a;
        public b2Body GetBodyB() => b;

        // False once the joint is destroyed (also through DestroyBody) or while a body is inactive.
        public bool IsActive() => !destroyed && a.active && b.active;
    }

    public class b2WeldJoint : b2Joint
    {
        internal b2WeldJoint()
        {
        }

        internal override bool LocksAngle => true;
    }

    internal class b2RevoluteJoint : b2Joint
    {
    }

    public class b2JointEdge
    {
        internal b2JointEdge(b2Joint joint)
        {
            Joint = joint;
        }

        public b2Joint Joint { get; }
    }

    public abstract class b2JointDef
    {
        public b2Body BodyA { get; set; }
        public b2Body BodyB { get; set; }
        public bool CollideConnected { get; set; }

        internal abstract b2Joint Create();
    }

    // The weld's anchor on body A is A's origin, its reference angle 0.
    public class b2WeldJointDef : b2JointDef
    {
        public b2Vec2 localAnchorB;

        internal override b2Joint Create() => new b2WeldJoint { anchorB = localAnchorB };
    }

    public class b2RevoluteJointDef : b2JointDef
    {
        public b2Vec2 localAnchorA;
        public b2Vec2 localAnchorB;

        internal override b2Joint Create() => new b2RevoluteJoint { anchorA = localAnchorA, anchorB = localAnchorB };
    }
}
