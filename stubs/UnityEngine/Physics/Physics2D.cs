// Stand-in for UnityEngine's 2D colliders: OverlapPoint against a box in the object's plane.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal abstract bool Contains(Vector2 local);

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 l = transform.InverseTransformPoint(point);
            return Contains(new Vector2(l.x, l.y) - offset);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool Contains(Vector2 l) => System.Math.Abs(l.x) <= size.x * 0.5f && System.Math.Abs(l.y) <= size.y * 0.5f;
    }
}
