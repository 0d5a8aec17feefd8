// Stand-in for UnityEngine.CanvasGroup, ICanvasRaycastFilter and RectTransformUtility (UI parts of the UnityEngine namespace).
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return m_BlocksRaycasts; }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // Where the screen point's ray (from the camera, or straight into the screen without one) meets the rect's plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            Vector3 normal = rect.rotation * Vector3.back;
            float facing = Vector3.Dot(ray.direction, normal);
            if (Mathf.Approximately(facing, 0f))
                return false;
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / facing;
            if (distance < 0f)
                return false;
            worldPoint = ray.origin + ray.direction * distance;
            return true;
        }
    }
}
