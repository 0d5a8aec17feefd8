// Stand-in for UnityEngine.UI layout (ScrollRect, layout groups, ContentSizeFitter): sizes computed from the children.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public abstract float preferredHeight { get; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // The active children stacked with spacing between them.
        public override float preferredHeight
        {
            get
            {
                float height = 0f;
                int count = 0;
                for (int i = 0; i < transform.childCount; i++)
                {
                    RectTransform rect = transform.GetChild(i).GetComponent<RectTransform>();
                    if (rect == null || !rect.gameObject.activeSelf) continue;
                    height += rect.sizeDelta.y;
                    count++;
                }
                // No padding is added, and each child counts by its sizeDelta.y, unlike Unity,
                // which adds the group's padding and uses each child's preferred layout height.
                return count > 0 ? height + spacing * (count - 1) : 0f;
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        public FitMode verticalFit { get; set; }

        // Preferred size: the height of its text or layout group; min size: none.
        public virtual void SetLayoutVertical()
        {
            if (verticalFit == FitMode.Unconstrained)
                return;
            // Min size leaves a height of zero in this stub, unlike Unity, which applies the
            // minimum layout height.
            float height = 0f;
            if (verticalFit == FitMode.PreferredSize)
            {
                Text text = GetComponent<Text>();
                LayoutGroup group = GetComponent<LayoutGroup>();
                if (text != null) height = Mathf.Max(height, text.preferredHeight);
                if (group != null) height = Mathf.Max(height, group.preferredHeight);
            }
            RectTransform rect = GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        }
    }
}
