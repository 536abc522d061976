// Stand-in for Unity's Joint2D and HingeJoint2D (UnityEngine): an enabled joint between two dynamic bodies holds its
// body's position (the anchor) at the connected body's anchor, which is where the anchor was in the connected body
// when the joint began to hold (Unity's auto-configured connected anchor); the bodies still turn freely. As in Unity
// (with collisions between connected bodies off), the two bodies of an enabled joint do not touch each other.
using System;

namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
        private Rigidbody2D m_ConnectedBody;
        // The connected anchor in the connected body's local space, while the joint holds.
        [NonSerialized] internal Vector2 m_ConnectedAnchor;
        [NonSerialized] internal bool m_Holding;

        internal Joint2D()
        {
            PhysicsWorld2D.Register(this);
        }

        public Rigidbody2D connectedBody
        {
            get => m_ConnectedBody;
            set => m_ConnectedBody = value;
        }
    }

    public sealed class HingeJoint2D : Joint2D
    {
        private HingeJoint2D()
        {
        }
    }
}
