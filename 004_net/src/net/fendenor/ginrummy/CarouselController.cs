/*
 * Arranges child CarouselItem cards in a horizontal row, one separation apart, and moves them all
 * by a single scroll offset, scrollPosition.x. Awake gathers the cards and their RectTransform and
 * CanvasGroup components, and Start measures the canvas and lays out the initial row. After that,
 * Update repositions and rescales every card each frame unless the state is STEADY. Dragging
 * shifts the offset, releasing starts Snap to the nearest card slot, and GoTo animates the offset
 * to one card; both end in STEADY and tell the cards which one is in front. With circular set,
 * offsets wrap so the row loops around.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy
{
    public class CarouselController : View, IEnumerable<CarouselItem>, IPointerClickHandler
    {
        private const float DEFAULT_WIDTH = 1280;
        private const string PARALLAX_GROUP_NAME = "ParallaxGroup";
        private const float SNAP_THRESHOLD = 10;

        /// <summary>
        /// A press that begins on a GameObject with one of these exact names leaves the carousel
        /// still; see ShouldBlockDrag.
        /// </summary>
        private List<string> undraggableGameObjectNames = new List<string>() { "Create", "PlayNowText", "Enter" };

        private List<CarouselItem> items;

        [Inject] public IAudioManager audioManager { get; set; }

        public CarouselItem this[int index]
        {
            get { return items[index]; }
        }

        public int ItemCount
        {
            get { return items.Count; }
        }

        /// <summary>
        /// True only in STEADY. Setting true restores STEADY, and setting false switches to
        /// DRAGGING, which makes Update recompute the layout every frame.
        /// </summary>
        public bool isUpdating
        {
            get { return state == State.STEADY; }
            set
            {
                if (value)
                {
                    state = State.STEADY;
                }
                else
                {
                    state = State.DRAGGING;
                }
            }
        }

        public float CenterScale
        {
            get { return centerScale; }
        }

        [SerializeField] private float centerScale;
        [SerializeField] private float edgeScale;
        [SerializeField] private float separation;
        [SerializeField] private float snapDuration;
        [SerializeField] private float gotoDuration;
        [SerializeField] private bool circular;
        [SerializeField] private Ease fadeInEase;

        /// <summary>
        /// Unscrolled slot of each card, x = separation × index, indexed like items and
        /// cardTransforms.
        /// </summary>
        private Vector2[] initialPosition;
        /// <summary>
        /// Only x is used; a value of separation × i places card i at the center.
        /// </summary>
        private Vector2 scrollPosition;
        private RectTransform canvasRect;
        private State state;
        private IEnumerator snapCoroutine;
        private IEnumerator gotoCoroutine;
        /// <summary>
        /// Screen width divided by the 1280 reference: on a 2560-pixel screen it is 2, so a
        /// 100-pixel drag moves the offset by 50.
        /// </summary>
        private float sizeRatio;
        private Vector2 canvasSize;

        private RectTransform[] cardTransforms;
        private CanvasGroup[] cardCanvasGroups;

        private enum State
        {
            STEADY,
            DRAGGING,
            SNAP
        }

        protected override void Awake()
        {
            base.Awake();
            EvaluateItems();
            StoreCardTransforms();
        }

        public void FadeIn(bool animate)
        {
            if (animate)
            {
                var frontItemIndex = GetFrontItemIndex();
                for (int i = 0, n = items.Count; i < n; i++)
                {
                    var circularDistance = GetCircularDistanceFromFrontItem(i, frontItemIndex, n);
                    // Cards start later the farther they are from the front card: at distance 2
                    // the delay is 0.15 + 0.12 = 0.27 s.
                    var delay = 0.15f + 0.06f * circularDistance;

                    // Finishing any running tween first means the scale read below is the card's
                    // final value, not a mid-animation one, and no earlier tween keeps running
                    // against the new ones.
                    if (DOTween.IsTweening(cardCanvasGroups[i]))
                    {
                        cardCanvasGroups[i].DOComplete();
                    }
                    cardCanvasGroups[i].alpha = 0;


                    if (DOTween.IsTweening(cardTransforms[i]))
                    {
                        cardTransforms[i].DOComplete();
                    }
                    var t = cardTransforms[i].localScale;
                    cardTransforms[i].localScale = new Vector3(2.5f, 2.5f, 1);

                    cardCanvasGroups[i].DOFade(1, 0.1f).SetDelay(delay).SetEase(fadeInEase);

                    // Each card starts at 2.5× and shrinks back to its saved scale; the OutBack
                    // overshoot grows 0.34 per step of distance, so distance 2 uses amplitude
                    // 0.68.
                    var amplitude = circularDistance * 0.34f;

                    cardTransforms[i].DOScale(t, 0.25f).SetDelay(delay).SetEase(Ease.OutBack).easeOvershootOrAmplitude = amplitude;
                }
            }
            else
            {
                for (int i = 0, n = items.Count; i < n; i++)
                {
                    cardCanvasGroups[i].alpha = 1;
                }
            }
        }

        private int GetCircularDistanceFromFrontItem(int itemIndex, int centerCardIndex, int totalItemCount)
        {
            if (!circular)
            {
                // Without wrapping, the distance is the plain index gap.
                return Mathf.Abs(centerCardIndex - itemIndex);
            }
            // With wrapping it is the shorter way around. For 5 items and front card 0, item 4
            // gives circularIndexDistance 4 and half 2.5, so 2.5 − |2.5 − 4| = 1; item 2 gives 2.5
            // − 0.5 = 2.
            var circularIndexDistance = (itemIndex - centerCardIndex + totalItemCount) % totalItemCount;
            float half = totalItemCount / (float)2;
            return Mathf.RoundToInt(half - Mathf.Abs(half - circularIndexDistance));
        }

        public void FadeOut()
        {
            for (int i = 0; i < cardCanvasGroups.Length; i++)
            {
                cardCanvasGroups[i].DOComplete();
                cardCanvasGroups[i].alpha = 0;
            }
        }

        /// <summary>
        /// These arrays mirror items by index and must be rebuilt whenever items is reordered or
        /// re-read.
        /// </summary>
        private void StoreCardTransforms()
        {
            cardTransforms = new RectTransform[items.Count];
            cardCanvasGroups = new CanvasGroup[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                cardTransforms[i] = items[i].GetComponent<RectTransform>();
                cardCanvasGroups[i] = items[i].GetComponent<CanvasGroup>();
            }
        }

        protected override void Start()
        {
            base.Start();

            canvasRect = transform.GetComponentInParent<RectTransform>();
            sizeRatio = ViewUtil.ScreenWidth / DEFAULT_WIDTH;
            canvasSize = ViewUtil.GetCanvasSize();

            SetInitialPositions();

            // Applied directly here because Update does nothing while the state is STEADY.
            TransformObjects();

            InformFrontObjectForPosition();
            state = State.STEADY;
        }

        /// <summary>
        /// Repositions only while dragging, snapping or going to a card; in STEADY the last layout
        /// stays in place.
        /// </summary>
        private void Update()
        {
            if (state != State.STEADY)
            {
                CalcuatePosition();
                TransformObjects();
            }
        }

        public void GoTo(int index, bool animate = true, System.Action callback = null)
        {
            if (gotoCoroutine != null)
            {
                StopCoroutine(gotoCoroutine);
                gotoCoroutine = null;
            }
            // DRAGGING makes Update apply the layout while GoToIndex animates the offset.
            state = State.DRAGGING;
            gotoCoroutine = GoToIndex(index, animate, callback);
            StartCoroutine(gotoCoroutine);
        }

        public void GoTo(string name, bool animate = true)
        {
            // Looks the card up by GameObject name; the first match wins, and an unknown name does
            // nothing.
            var index = items.FindIndex(ci => ci.name == name);
            if (index < 0)
            {
                return;
            }
            GoTo(index, animate);
        }

        /// <summary>
        /// The component arrays are rebuilt, but initialPosition stays per index, so the moved card
        /// takes the slot of its new index on the next layout.
        /// </summary>
        public void Replace(int from, int to)
        {
            var temp = items[from];
            items.RemoveAt(from);
            items.Insert(to, temp);

            StoreCardTransforms();
        }

        public void EvaluateItems()
        {
            // Hierarchy order of the children decides each card's index and therefore its slot.
            items = new List<CarouselItem>(GetComponentsInChildren<CarouselItem>());
        }

        private void SetInitialPositions()
        {
            this.initialPosition = new Vector2[items.Count];

            for (int i = 0; i < items.Count; i++)
            {
                var currentTransform = cardTransforms[i];
                this.initialPosition[i] = new Vector2(separation * i, canvasRect.anchoredPosition.y);
                currentTransform.anchoredPosition = this.initialPosition[i];

                if (circular)
                {
                    currentTransform.anchoredPosition = GetCircularPosition(currentTransform.anchoredPosition);
                }
            }
        }

        private Vector2 GetCircularPosition(Vector2 anchoredPosition)
        {
            float x = anchoredPosition.x;
            float itemSpan = separation * items.Count;
            float half = itemSpan * 0.5f;
            // Folds x into a band one row span wide, centered on zero. With separation 300 and 5
            // items the span is 1500 and half is 750, so x 1200 gives (1200 + 750) % 1500 − 750 =
            // −300, one slot to the left. Multiplying by the sign mirrors the fold for negative x,
            // sending −1200 to 300.
            float distFromZero = ((Mathf.Abs(x) + half) % itemSpan) - half;

            return new Vector2(distFromZero * Mathf.Sign(x), anchoredPosition.y);
        }

        private void CalcuatePosition()
        {
            if (!circular)
            {
                // In a row that does not wrap, the offset may go half a slot past the first and
                // last card: with separation 300 and 5 items it stays within −150 to 1350.
                var min = -separation * 0.5f;
                var max = (items.Count * separation) - (separation * 0.5f);
                scrollPosition.x = Mathf.Clamp(scrollPosition.x, min, max);
            }
        }

        private int GetFrontItemIndex()
        {
            if (items == null || items.Count == 0)
            {
                return -1;
            }

            // Rounds the offset to the nearest slot. C# % keeps the sign, so negative results are
            // wrapped afterwards. With separation 300 and 5 items, x 460 gives floor(1.53 + 0.5) =
            // 2, while x −460 gives floor(−1.03) = −2, which becomes 5 − 2 = 3.
            var scrollPositionX = scrollPosition.x % (items.Count * separation);
            var frontItemIndex = (int)(Mathf.Floor((scrollPositionX / separation) + 0.5f));

            return ((frontItemIndex < 0 ? items.Count + frontItemIndex : frontItemIndex) % items.Count);
        }

        private int Wrap(int i)
        {
            // For a nonzero count the result lies in 0 to ItemCount − 1: with 5 items, −1 becomes
            // 4.
            var m = i % ItemCount;
            return m < 0 ? m + ItemCount : m;
        }

        public CarouselItem GetFrontItem()
        {
            var frontItemIndex = GetFrontItemIndex();

            // With no items the index is −1, so this logs a warning and returns null.
            if (frontItemIndex < 0 || frontItemIndex >= items.Count)
            {
                Debug.LogWarning("Carousel controller front item index : " + frontItemIndex);
                return null;
            }

            return items[GetFrontItemIndex()];
        }

        public void InformFrontObjectForPosition()
        {
            try
            {
                var frontItemIndex = GetFrontItemIndex();
                // Exactly one card gets InFront, and all the others get InBack.
                for (int i = 0; i < items.Count; i++)
                {
                    var affectedItem = items[i];
                    if (i == frontItemIndex)
                    {
                        affectedItem.InFront();
                        continue;
                    }
                    affectedItem.InBack();
                }
            }
            catch (System.NullReferenceException) { }
        }

        private void InformFrontObjectForMovement()
        {
            // Called as movement starts, before a drag or goto changes the offset.
            var frontItem = GetFrontItem();
            frontItem.CarouselMoved();
        }

        private void TransformObjects()
        {
            for (int i = 0; i < items.Count; i++)
            {
                var currentTransform = cardTransforms[i];
                float screenPosition;
                TranslateAndScale(i, currentTransform, out screenPosition);
                items[i].Position = screenPosition;
            }
        }

        private void TranslateAndScale(int index, RectTransform currentTransform, out float screenPosition)
        {
            // Offset of this card from the center, where x 0 is the center.
            Vector2 calculatingOffset = initialPosition[index] - scrollPosition;

            if (circular)
            {
                calculatingOffset = GetCircularPosition(calculatingOffset);
            }

            // Distance as a fraction of 60% of the canvas width. On a 1280-wide canvas an offset
            // of 384 gives 0.5, so the scale is halfway between edgeScale and centerScale.
            // Mathf.Lerp clamps, so from 1 outward the scale stays at edgeScale.
            screenPosition = Mathf.Abs(calculatingOffset.x) / (canvasSize.x * 0.6f);

            float complement = 1 - screenPosition;
            var localScale = Mathf.Lerp(edgeScale, centerScale, complement);

            currentTransform.localScale = new Vector3(localScale, localScale, 1);

            // Pulls a shrunken card toward the center by its lost width, weighted by distance; at
            // the center screenPosition is 0 and nothing shifts.
            var sizeSubtraction = currentTransform.sizeDelta.x * (1 - currentTransform.localScale.x) * Mathf.Sign(-calculatingOffset.x) * screenPosition;
            currentTransform.anchoredPosition = new Vector3(calculatingOffset.x + sizeSubtraction, calculatingOffset.y);

            HideIfCardIsOffScreen(index, screenPosition);
        }

        private void HideIfCardIsOffScreen(int index, float screenPosition)
        {
            // Cards farther than 1.5 × 0.6 = 0.9 canvas widths from the center get alpha 0 and the
            // rest alpha 1, replacing any alpha set earlier on each layout pass.
            bool isCardFar = screenPosition > 1.5f;
            cardCanvasGroups[index].alpha = isCardFar ? 0 : 1;
        }

        private bool dragBlocked;

        private bool ShouldBlockDrag(BaseEventData data)
        {
            var eventData = data as PointerEventData;
            var hitGameObject = eventData.pointerCurrentRaycast.gameObject;
            if (hitGameObject != null)
            {
                return undraggableGameObjectNames.Contains(hitGameObject.name);
            }
            return false;
        }

        public void BeginDrag(BaseEventData data)
        {
            // Stored for the whole gesture, so OnDrag and EndDrag also do nothing when the press
            // started on a blocked object; a running snap or goto then goes on.
            dragBlocked = ShouldBlockDrag(data);
            if (dragBlocked)
            {
                return;
            }
            // Stops any snap or goto so the finger takes over the offset.
            if (snapCoroutine != null)
            {
                StopCoroutine(snapCoroutine);
            }
            if (gotoCoroutine != null)
            {
                StopCoroutine(gotoCoroutine);
                gotoCoroutine = null;
            }
            InformFrontObjectForMovement();
            state = State.DRAGGING;
            audioManager.PlaySfx("Carousel start scroll");
        }

        public void OnDrag(BaseEventData data)
        {
            if (dragBlocked)
            {
                return;
            }

            var eventData = data as PointerEventData;
            // Dragging right lowers the offset, which moves the cards right with the finger.
            scrollPosition.x -= eventData.delta.x / sizeRatio;
        }

        public void EndDrag(BaseEventData data)
        {
            if (dragBlocked)
            {
                return;
            }
            // SNAP keeps Update running until Snap finishes and sets STEADY.
            state = State.SNAP;
            snapCoroutine = Snap();
            StartCoroutine(snapCoroutine);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<CarouselItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        private IEnumerator Snap()
        {
            if (gotoCoroutine != null)
            {
                StopCoroutine(gotoCoroutine);
                gotoCoroutine = null;
            }
            // Measures how far the offset is past the last slot and heads for the nearer slot, and
            // half a slot takes snapDuration. With separation 300, x 700 gives from 100, delta
            // −100 and target 600, while x 820 gives from 220, delta 80 and target 900. For
            // negative x the sign flips delta, so −700 goes to −600.
            float from = Mathf.Abs(scrollPosition.x % separation);
            float to = from > separation * 0.5f ? separation : 0f;
            float delta = to - from;
            float elapsedTime = 0;
            float duration = snapDuration * (Mathf.Abs(delta) / (separation * 0.5f));
            var initialScrollX = scrollPosition.x;
            delta *= Mathf.Sign(initialScrollX);
            while (elapsedTime < duration)
            {
                float deltaX = Mathf.Lerp(initialScrollX, initialScrollX + delta, elapsedTime / duration);
                scrollPosition.x = deltaX;
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            InformFrontObjectForPosition();
            // STEADY stops Update, so the layout from the last snapping frame stays.
            state = State.STEADY;
            audioManager.PlaySfx("Carousel snap");

            yield break;
        }

        private IEnumerator GoToIndex(int index, bool animate, System.Action callback)
        {
            if (snapCoroutine != null)
            {
                StopCoroutine(snapCoroutine);
            }

            // Waits one frame, after stopping any running snap, before reading positions.
            yield return null;
            InformFrontObjectForMovement();

            var initialPosition = this.initialPosition[index];
            Vector2 offset = initialPosition - scrollPosition;

            if (circular)
            {
                // The circular fold picks the shorter direction, so the move is at most half a row
                // span.
                offset = GetCircularPosition(offset);
            }

            // With animate false, the duration is zero.
            float duration = animate ? gotoDuration : 0;
            var initialScrollX = scrollPosition.x;
            var goTo = new PeakCoroutine((t) => {
                scrollPosition.x = Mathf.SmoothStep(initialScrollX, initialScrollX + offset.x, t);
            });
            // On completion the front card is updated, the layout is applied once more, STEADY is
            // restored and the callback runs. gotoCoroutine is then cleared, so taps work again.
            yield return ViewUtil.BaseCoroutine(goTo, duration, null, () => {
                InformFrontObjectForPosition();
                CalcuatePosition();
                TransformObjects();

                state = State.STEADY;
                if (callback != null)
                {
                    callback();
                }

                gotoCoroutine = null;
            });
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Taps are ignored while a goto is running.
            if (gotoCoroutine != null)
            {
                return;
            }

            if (eventData == null || eventData.pointerEnter == null)
            {
                return;
            }

            // A tap on any child of a card counts as a tap on that card, which is then centered by
            // name.
            var component = eventData.pointerEnter.GetComponentInParent<CarouselItem>();
            if (component == null)
            {
                return;
            }

            var name = component.gameObject.name;
            GoTo(name);
        }
    }
}
