// Stand-in for Unity's UI scrolling and masking (UnityEngine.UI.ScrollRect, Mask, RectMask2D):
// the scroll view holds its content and normalized positions; nothing is clipped or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic
        }

        [SerializeField]
        private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField]
        private float m_HorizontalNormalizedPosition;
        [SerializeField]
        private float m_VerticalNormalizedPosition = 1f;
        private RectTransform m_Content;

        // The content that a scene would wire: a child object, made when missing.
        public RectTransform content
        {
            get
            {
                if (m_Content == null)
                {
                    GameObject child = new GameObject("Content");
                    child.transform.SetParent(transform, false);
                    m_Content = child.AddComponent<RectTransform>();
                }
                return m_Content;
            }
            set { m_Content = value; }
        }

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        /// <summary>
        /// Both positions are only stored as set, starting at 0 and 1, and never move the content.
        /// Unity works them out from the content and viewport bounds, and moves the content when
        /// they are set.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set { m_HorizontalNormalizedPosition = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
    }
}
