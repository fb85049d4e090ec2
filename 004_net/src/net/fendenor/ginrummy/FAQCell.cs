/*
 * Each FAQ entry is a title row with a collapsible answer panel and an arrow, both animated by
 * scaling and rotating them through a step callback. The entry works out its own vertical extent
 * from its layout position, and FAQScroller uses that extent to turn it on or off as the view
 * scrolls. A click does not open or close the panel itself. It raises onCellOpen or onCellClose,
 * and the owner then runs OpenPanel or ClosePanel as coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
    public class FAQCell : MonoBehaviour, IPointerClickHandler
    {
	    /// <summary>
	    /// Position in the owner's cell array. It is set by the owner and compared with the open
	    /// cell's index to decide whether this cell sits below it.
	    /// </summary>
	    public int index;

		/// <summary>
		/// Distance from the content top to the title's upper edge, counted positive downward. For
		/// anchored y -300 and title height 100, topPoint is 200 and bottomPoint is 300.
		/// </summary>
		public float topPoint { get; private set; }
		public float bottomPoint { get; private set; }

	    public delegate void FAQCellDelegate (FAQCell cell);
	    public FAQCellDelegate onCellOpen;
	    public FAQCellDelegate onCellClose;

	    private const float rotationAngle = 90.0f;

	    public RectTransform panelTransform;
	    public Image arrow;

	    /// <summary>
	    /// Set to the title height in Start. IsVisible widens the visible range by this amount on
	    /// both sides, so cells just outside it stay active.
	    /// </summary>
	    private float threshold;

        public float panelHeight
        {
            get { return panelTransform.sizeDelta.y; }
        }

        /// <summary>
        /// The panel is collapsed by scaling its y to 0, so any positive y scale counts as open,
        /// including partway through an animation.
        /// </summary>
        private bool IsOpen
	    {
		    get { return panelTransform.localScale.y > 0; }
	    }

        void Start()
	    {
		    RectTransform titleTransform = gameObject.transform as RectTransform;
		    topPoint = Mathf.Abs(titleTransform.anchoredPosition.y) - titleTransform.sizeDelta.y;
			bottomPoint = Mathf.Abs(titleTransform.anchoredPosition.y);
			threshold = titleTransform.sizeDelta.y;
	    }

		/// <summary>
		/// Only an open panel has visible text, so a collapsed panel is left untouched.
		/// </summary>
		void OnEnable()
	    {
		    if (!IsOpen)
			    return;

		    // check panel text update needs on open
		    var texts = panelTransform.gameObject.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
		    foreach (var text in texts)
		    {
				var t = text.text;
				text.text = t;
		    }
	    }

		/// <summary>
		/// Calls GameObject.SetActive only when the wanted state differs from the current one.
		/// </summary>
		public void SetActive (float visibleTopPoint, float visibleBottomPoint, FAQCell openCell)
		{
			var active = IsVisible(visibleTopPoint, visibleBottomPoint, openCell);

			if (active)
			{
				if(!gameObject.activeSelf)
					gameObject.SetActive(true);
			}
			else
			{
				if(gameObject.activeSelf)
					gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The panel is activated first so its growth can be seen. The step callback scales the
		/// panel to t and turns the arrow to -t*90 degrees.
		/// </summary>
		public IEnumerator OpenPanel (float duration)
		{
			panelTransform.gameObject.SetActive(true);
			RectTransform arrowTransform = arrow.rectTransform;
			PeakCoroutine open = new PeakCoroutine((float t) => {
				panelTransform.localScale = new Vector3(1, t, 1);
				arrowTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -(t * rotationAngle)));
			});
			yield return ViewUtil.BaseCoroutine(open, duration, null, null);
			// Snaps to the fully open state, scale 1 and arrow at -90, whatever the last t passed
			// to the callback was.
			panelTransform.localScale = new Vector3(1, 1, 1);
			arrowTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
		}

		public IEnumerator ClosePanel (float duration)
		{
			RectTransform arrowTransform = arrow.rectTransform;
			PeakCoroutine close = new PeakCoroutine((float t) => {
				panelTransform.localScale = new Vector3(1, 1 - t, 1);
				arrowTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90 + (t * rotationAngle)));
			});
			yield return ViewUtil.BaseCoroutine(close, duration, null, null);
			// Ends fully collapsed with the arrow back at 0 and the panel inactive. IsOpen then
			// reads false.
			panelTransform.localScale = new Vector3(1, 0, 1);
			arrowTransform.localRotation = Quaternion.Euler(Vector3.zero);
			panelTransform.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Stored bounds describe the layout with every cell closed, so they are first shifted to
		/// match the open cell. For an open cell at index 2 with a 150-high panel, a later cell at
		/// 300..400 is treated as 450..550. The open cell keeps its top and gains 150 at the
		/// bottom. Cells above it are unchanged.
		/// </summary>
		private bool IsVisible(float visibleTopPoint, float visibleBottomPoint, FAQCell openCell)
		{
			float thisBottomPoint = bottomPoint;
			float thisTopPoint = topPoint;

			// view is split in two, top and bottom
			// each possibility is handled with following transformations
			// comments derived from linearity

			if (openCell != null)
			{
				if (index == openCell.index)
				{
					// bottom must move down the height of an opened cell
					thisBottomPoint += openCell.panelHeight;
				}
				else if (index > openCell.index)
				{
					// both top and bottom are below visible point
					thisTopPoint += openCell.panelHeight;
					thisBottomPoint += openCell.panelHeight;
				}
				else
				{
					// do not interfere with visible point
				}

			}

			// create new bounds with the values of visible points extended by threshold amount
			float thresholdTop = visibleTopPoint - threshold;
			// For a view of 0..800 and a threshold of 100, the bounds become -100..900.
			float thresholdBottom = visibleBottomPoint + threshold;
			
			if ((thisTopPoint >= thresholdTop && thisTopPoint <= thresholdBottom) // a point between visible points
				|| (thisBottomPoint >= thresholdTop && thisBottomPoint <= thresholdBottom) // b point between visible points
				|| (thisTopPoint <= visibleTopPoint && thisBottomPoint >= visibleBottomPoint))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// When a delegate is unset, the click does nothing.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if(IsOpen)
			{
				if (onCellClose != null)
				{
					onCellClose(this);	
				}
			}
			else
			{
				if (onCellOpen != null)
				{
					onCellOpen(this);	
				}
			}
		}
    }
}
