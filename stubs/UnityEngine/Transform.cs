// Stand-in for UnityEngine.Transform and Space: the hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value.normalized; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_parent == null ? lp : m_parent.TransformPoint(lp);
            set => lp = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? lr : m_parent.rotation * lr;
            set => lr = (m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? ls : Vector3.Scale(m_parent.lossyScale, ls);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((m_parent == null ? p : m_parent.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? t : TransformDirection(t);
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lr * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = lr * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public Transform parent { get => m_parent; set => SetParent(value); }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.go.m_name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// On a root object this stub changes nothing, unlike Unity, which also reorders root
        /// objects within their scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (m_parent == null) return;
            List<Transform> list = m_parent.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent || (p != null && p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (m_parent != null) m_parent.children.Remove(this); else Engine.roots.Remove(go);
            m_parent = p;
            if (p != null) p.children.Add(this); else if (!go.isAsset) Engine.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.Sync(go);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// This stub reads and writes the local x and y directly, so anchors and the parent's size
        /// are ignored, unlike Unity, which measures the pivot's position from the anchor reference
        /// point.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        public Rect rect
        {
            get
            {
                Vector2 ps = m_parent is RectTransform pr ? pr.rect.size : Vector2.zero;
                Vector2 size = new Vector2(ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
