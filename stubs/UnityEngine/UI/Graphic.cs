// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text): they hold what is set on them.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        private static Material s_DefaultMaterial;

        // Without one of its own it draws with the shared default UI material.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default"))); }
            set { m_Material = value; }
        }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;

        // Laid out with glyphs half the font size wide, wrapped at the rect's width.
        public virtual float preferredHeight
        {
            // Unity measures text with the font's real glyphs and line height. Here, a width of
            // 100 and a fontSize of 14 give 14 characters a line, so a 30-character line takes 3
            // lines, or 42 units.
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int perLine = width > 0f ? Math.Max(1, (int)(width / (fontSize * 0.5f))) : int.MaxValue;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                    lines += line.Length == 0 ? 1 : (line.Length - 1) / perLine + 1;
                return lines * fontSize * lineSpacing;
            }
        }
    }
}
