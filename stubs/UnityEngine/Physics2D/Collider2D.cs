// Stand-in for Unity's Collider2D, BoxCollider2D and CircleCollider2D (UnityEngine): shapes that PhysicsWorld2D tests.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        private bool m_IsTrigger;
        private Vector2 m_Offset;

        internal Collider2D()
        {
            PhysicsWorld2D.Register(this);
        }

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        public Vector2 offset
        {
            get => m_Offset;
            set => m_Offset = value;
        }

        // Unity's attachedRigidbody: the nearest Rigidbody2D on this object or a parent.
        internal Rigidbody2D AttachedBody
        {
            get
            {
                for (var t = transform; t != null; t = t.m_Parent)
                {
                    var body = t.m_GameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // The shape in world space from the transform's world position, rotation and scale.
        internal abstract PhysicsWorld2D.Shape WorldShape();
    }

    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = Vector2.one;

        private BoxCollider2D()
        {
        }

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        // An oriented box: the corners go through the transform, so rotation, scale and mirroring all count.
        internal override PhysicsWorld2D.Shape WorldShape()
        {
            var half = m_Size * 0.5f;
            var t = transform;
            Vector2 center = t.TransformPoint(offset);
            Vector2 right = (Vector2)t.TransformPoint(offset + new Vector2(half.x, 0f)) - center;
            Vector2 up = (Vector2)t.TransformPoint(offset + new Vector2(0f, half.y)) - center;
            return PhysicsWorld2D.Shape.Box(center, right, up);
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        private float m_Radius = 0.5f;

        private CircleCollider2D()
        {
        }

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        // Unity scales the radius by the larger of the x and y scales.
        internal override PhysicsWorld2D.Shape WorldShape()
        {
            var scale = transform.lossyScale;
            var radius = m_Radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            return PhysicsWorld2D.Shape.Circle(transform.TransformPoint(offset), radius);
        }
    }
}
