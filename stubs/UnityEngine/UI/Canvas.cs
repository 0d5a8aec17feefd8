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
