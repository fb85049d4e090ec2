// Stand-in for Unity's UI graphics (UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage,
// Text): they hold their colour, material, sprite, texture and text; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // UI components sit on a RectTransform, as the engine requires.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private Material m_Material;
        [SerializeField]
        private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// With no material set, this getter gives null, unlike Unity, which falls back to the
        /// graphic's default material.
        /// </summary>
        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private float m_FillAmount = 1f;
        [SerializeField]
        private bool m_PreserveAspect;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set { m_PreserveAspect = value; }
        }

        // Sprites are measured in pixels; with no sprite the image has no preferred size.
        public float preferredWidth
        {
            get { return m_Sprite == null ? 0f : m_Sprite.rect.width / pixelsPerUnit; }
        }

        public float preferredHeight
        {
            get { return m_Sprite == null ? 0f : m_Sprite.rect.height / pixelsPerUnit; }
        }

        /// <summary>
        /// This stub fixes the value at 1. In Unity it is the sprite's pixels per unit divided by
        /// the canvas's reference pixels per unit, so the preferred sizes and SetNativeSize match
        /// Unity only when those two are equal.
        /// </summary>
        public float pixelsPerUnit
        {
            get { return 1f; }
        }

        public void SetNativeSize()
        {
            if (m_Sprite != null)
            {
                rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
