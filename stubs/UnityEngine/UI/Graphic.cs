// Stand-in for UnityEngine.UI's drawn elements: Graphic, MaskableGraphic, Text, Image, RawImage (nothing is drawn; `screen` shows them).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// An unset material reads as null here, while Unity's Graphic falls back to its default
        /// material.
        /// </summary>
        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>
        /// This adds a CanvasRenderer on first use if none exists; Unity's Graphic requires one, so
        /// there it exists from the start.
        /// </summary>
        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        /// <summary>Fades the renderer's alpha over game time, as Unity does, without touching color.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer r = canvasRenderer;
            if (_fade != null)
                StopCoroutine(_fade);
            _fade = null;
            if (duration <= 0f || !gameObject.activeInHierarchy)
                r.SetAlpha(alpha);
            else
                _fade = StartCoroutine(Fade(r, r.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        private Coroutine _fade;

        private static System.Collections.IEnumerator Fade(CanvasRenderer r, float from, float to, float duration, bool ignoreTimeScale)
        {
            for (float t = 0f; t < duration; t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)
            {
                r.SetAlpha(Mathf.Lerp(from, to, t / duration));
                yield return null;
            }
            r.SetAlpha(to);
        }

        internal bool Visible
        {
            get { return enabled && color.a > 0f && (GetComponent<CanvasRenderer>() == null || GetComponent<CanvasRenderer>().GetAlpha() > 0f); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        internal override string Describe()
        {
            return Visible && m_Text.Length > 0 ? "\"" + m_Text.Replace("\n", "\\n") + "\"" : null;
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        public bool preserveAspect;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }

        internal override string Describe()
        {
            return Visible && m_Sprite != null ? "image " + m_Sprite.name : null;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        internal override string Describe()
        {
            return Visible && m_Texture != null ? "image " + m_Texture.name : null;
        }
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }
}
