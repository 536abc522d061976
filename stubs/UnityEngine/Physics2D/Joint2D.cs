// Stand-in for Unity's Joint2D and HingeJoint2D (UnityEngine): the joint holds nothing together; as in Unity (with
// collisions between connected bodies off), the two bodies of an enabled joint do not touch each other.
namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
        private Rigidbody2D m_ConnectedBody;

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
