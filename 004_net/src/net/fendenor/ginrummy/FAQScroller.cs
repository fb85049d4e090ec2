/*
 * Runs an accordion-style FAQ list in which at most one cell is open at a time. Start numbers the
 * cells and hooks their click delegates. Initialize must be called before any layout work happens,
 * and until then UpdateCells does nothing. Opening a cell moves every cell below it into a shifter
 * object and slides that object down by the panel height. It also grows the content and scrolls if
 * needed. Closing reverses these steps and returns the cells to this object. The two animation
 * fields act as a lock, so clicks made during an animation are ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
    public class FAQScroller : strange.extensions.mediation.impl.View
    {
        [Inject]
        public net.fendenor.gaminglib.audio.IAudioManager audioManager { get; set; }

	    /// <summary>
	    /// Temporary parent that holds the cells below the open one, so they can all be moved by a
	    /// single anchored position.
	    /// </summary>
	    [SerializeField] private GameObject cellShifter;
	    [SerializeField] private FAQCell[] cells;

	    /// <summary>
	    /// The open cell, or null. UpdateCells passes it on so each cell can adjust its
	    /// closed-layout bounds.
	    /// </summary>
	    private FAQCell openCell;

	    private RectTransform rectTransform;
        /// <summary>
        /// Height of the parent viewport. Initialize sets it.
        /// </summary>
        private float height;
        /// <summary>
        /// Scroll position at the last cell refresh. UpdateCells compares against it to skip small
        /// moves.
        /// </summary>
        private float lastYPos;

        private int cellCount;

        private bool isInitialized;

        /// <summary>
        /// Set while an open or close routine runs and cleared at its end. While either is set, new
        /// clicks are dropped.
        /// </summary>
        private IEnumerator cellOpenAnimation;
        private IEnumerator cellCloseAnimation;

	    protected override void Start ()
	    {
            base.Start ();
            // The index assigned here must match the array position. ShiftCellsDown, ShiftCellsUp
            // and FAQCell.IsVisible all rely on it.
            cellCount = cells.Length;

            for (int i = 0; i < cellCount; i++)
			{
				FAQCell cell = cells[i];
				cell.index = i;
				cell.onCellOpen = OnCellOpen;
				cell.onCellClose = OnCellClose;
			}

	    }

        /// <summary>
        /// Can be called more than once. Only the first call measures the layout and sets the
        /// content size.
        /// </summary>
        public void Initialize()
        {
            if (isInitialized)
                return;

            rectTransform = gameObject.transform as RectTransform;
            height = (gameObject.transform.parent as RectTransform).rect.height;

			// the initial size does not reflect the inset inside this scroller
            AdjustContentSize(0);

            UpdateCells(true);

            isInitialized = true;
        }

	    /// <summary>
	    /// Ignores its argument and reads the content's anchored position.
	    /// </summary>
	    public void OnValueChanged(Vector2 currentRect)
	    {
		    UpdateCells(true);
	    }

	    private void UpdateCells(bool useThreshold)
	    {
            if (!isInitialized)
                return;

            float topPoint = rectTransform.anchoredPosition.y;

	        // do not update the cells below refresh threshold
	        if (useThreshold && Mathf.Abs(topPoint - lastYPos) < 10)
                return;

			lastYPos = topPoint;

            // The visible window runs from the scroll offset down one viewport height. For an
            // offset of 250 and a height of 800, it is 250..1050.
            float bottomPoint = topPoint + height;

			for (var i = 0; i < cellCount; i++)
			{
				FAQCell cell = cells[i];
                cell.SetActive(topPoint, bottomPoint, openCell);
            }
        }

        void OnCellOpen(FAQCell cell)
        {
            if (cellOpenAnimation != null || cellCloseAnimation != null)
                return;

            audioManager.PlaySfx("Button click", true);

            cellOpenAnimation = CellOpenRoutine(cell);
            StartCoroutine(cellOpenAnimation);
        }

        void OnCellClose(FAQCell cell)
        {
            if (cellOpenAnimation != null || cellCloseAnimation != null)
                return;

            audioManager.PlaySfx("Button click", true);

            cellCloseAnimation = CellCloseRoutine(cell);
            StartCoroutine(cellCloseAnimation);
        }

        /// <summary>
        /// Any open cell is fully closed first. That wait uses a separate close routine and does
        /// not touch cellCloseAnimation.
        /// </summary>
        IEnumerator CellOpenRoutine(FAQCell cell)
        { 
            if (openCell != null)
            {
                yield return StartCoroutine(CellCloseRoutine(openCell));
            }

            // The shift, content growth, scroll and panel animation all start together with the
            // same 0.2 s duration. Only the panel animation is awaited before the lock is
            // released.
            openCell = cell;

            float duration = .2f;

            // shift cells below down
            ShiftCellsDown(cell.index, cell.panelHeight, duration);

            // increase content size by panel height
            AdjustContentSize(cell.panelHeight);

            // move scroller if the opened cell does not fit inside visible bounds
            StartCoroutine(ScrollToDisplayOpenCell(cell, duration));

            yield return StartCoroutine(cell.OpenPanel(duration));

            cellOpenAnimation = null;
        }

        /// <summary>
        /// Closing takes 0.1 s. The content shrinks back to its closed-layout size at once, before
        /// the panel has collapsed.
        /// </summary>
        IEnumerator CellCloseRoutine(FAQCell cell)
        {
            float duration = .1f;

            // shift cells below up
            ShiftCellsUp(cell.index, cell.panelHeight, duration);
            
            AdjustContentSize(0);

            yield return StartCoroutine(cell.ClosePanel(duration));

            // Cleared only after the panel has collapsed. The refresh below then uses
            // closed-layout bounds and bypasses the 10-unit skip.
            openCell = null;

            // call update cells here to prevent flickering
            UpdateCells(false);
      
            cellCloseAnimation = null;
        }

        /// <summary>
        /// Moves the shifter up by cellHeight, which undoes ShiftCellsDown. With the shifter at 0
        /// and a panel height of 150, open moves it to -150 and close moves it back to 0.
        /// </summary>
        private void ShiftCellsUp(int cellIndex, float cellHeight, float duration)
        {
            // get transform of shifter gameobject
            RectTransform shifterTransform = cellShifter.GetComponent<RectTransform>();

            // store its initial anchored position
            float initialPosition = shifterTransform.anchoredPosition.y;

            // move it in y axis
            PeakCoroutine anim = new PeakCoroutine((float t) => {
                shifterTransform.anchoredPosition = new Vector2(shifterTransform.anchoredPosition.x, initialPosition + t * cellHeight);
            });
            
            // set its children's parent to our gameobject here
            System.Action callback = () => {
                // The end position is set exactly before the cells go back to this object.
                // SetParent keeps their world positions, so they do not jump.
                shifterTransform.anchoredPosition = new Vector2(shifterTransform.anchoredPosition.x, initialPosition + cellHeight);
                
                for (int i = cellIndex + 1; i < cellCount; i++)
			    {
				    FAQCell cell = cells[i];
                    cell.transform.SetParent(gameObject.transform, true);
                }
            };

            StartCoroutine(ViewUtil.BaseCoroutine(anim, duration, null, callback));
        }

        /// <summary>
        /// The cells are reparented before the shifter moves, and only cells after cellIndex are
        /// reparented. SetParent keeps world positions, so nothing jumps when the cells change
        /// parent.
        /// </summary>
        private void ShiftCellsDown(int cellIndex, float cellHeight, float duration)
        {
            // move below cells requested times of its own height
            for (int i = cellIndex + 1; i < cellCount; i++)
			{
				FAQCell cell = cells[i];
                cell.transform.SetParent(cellShifter.transform, true);
            }

            // get transform of shifter gameobject
            RectTransform shifterTransform = cellShifter.GetComponent<RectTransform>();

            // store its initial anchored position
            float initialPosition = shifterTransform.anchoredPosition.y;

            // move it in y axis
            PeakCoroutine anim = new PeakCoroutine((float t) => {
                shifterTransform.anchoredPosition = new Vector2(shifterTransform.anchoredPosition.x, initialPosition - t * cellHeight);
                });
            System.Action callback = () => {
                shifterTransform.anchoredPosition = new Vector2(shifterTransform.anchoredPosition.x, initialPosition - cellHeight);
            };

            StartCoroutine(ViewUtil.BaseCoroutine(anim, duration, null, callback));
        }

        /// <summary>
        /// Content height is the absolute anchored y of the last cell, which is its bottom edge in
        /// the closed layout, plus dif. Expects at least one cell.
        /// </summary>
        void AdjustContentSize(float dif)
        {
			// cells[] contains the closed states
			FAQCell lastCell = cells[cells.Length - 1];
			RectTransform lastCellRect = lastCell.transform as RectTransform;

			// Add dif to the absolute value of ending point of the last cell
			float yEnd = Mathf.Abs(lastCellRect.anchoredPosition.y);
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, yEnd + dif);
        }

		/// <summary>
		/// Scrolls only when the open panel's bottom passes the viewport bottom. It scrolls by that
		/// overflow, but never so far that the cell's title goes above the top. With a view of
		/// 0..800 and a cell at 700..760 with a 200 panel, the bottom is 960, so it scrolls 160.
		/// With a 900 panel the bottom is 1660 and the overflow is 860, which exceeds the top of
		/// 700, so it scrolls 700 to put the title at the top.
		/// </summary>
		private IEnumerator ScrollToDisplayOpenCell(FAQCell cell, float duration)
		{
			float cellBottomPoint = cell.bottomPoint + cell.panelHeight;
			float topVisiblePoint = rectTransform.anchoredPosition.y; 
			float bottomVisiblePoint = topVisiblePoint + height;
			float bottomDiff = cellBottomPoint - bottomVisiblePoint;
			if (bottomDiff > 0)
			{
				float scrollDiff = 0;
				// arrange scroll amount properly
				if (cell.topPoint < topVisiblePoint + bottomDiff)
				{
					scrollDiff = cell.topPoint - topVisiblePoint;
				}
				else
				{
					scrollDiff = bottomDiff;
				}

				// scroll only enough to display opened panel
				float initialY = rectTransform.anchoredPosition.y;
                                
	            PeakCoroutine scroll = new PeakCoroutine((float t) => {
					rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, initialY + t * scrollDiff);
				});
	            System.Action callback = () => {
					rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, initialY + scrollDiff);
				};
				yield return StartCoroutine(ViewUtil.BaseCoroutine(scroll, duration, null, callback));
			}
		}


    }
}
