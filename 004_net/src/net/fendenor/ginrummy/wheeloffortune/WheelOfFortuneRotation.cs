/*
 * Turns a drag gesture into a wheel-of-fortune spin. Initialize stores the screen centre and the
 * callbacks. After EnableRotation, clockwise drags turn the outer wheel, and a long enough
 * clockwise release starts both wheels spinning endlessly in opposite directions and reports spin
 * started. The caller then passes the winning indexes to StartRealRotation, which stops that spin
 * and eases both wheels onto their targets over one shared duration. It reports spin finished when
 * the outer wheel stops.
 */
using net.fendenor.ginrummy.util;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy.wheeloffortune
{
    public class WheelOfFortuneRotation : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
        [SerializeField] private Transform outerWheel = null;
        [SerializeField] private Transform outerWheelLights = null;
        [SerializeField] private Transform innerWheel = null;
        [SerializeField] private Transform innerWheelLights = null;
        [SerializeField] private GameObject handSwipe;

        [SerializeField] private AnimationCurve rotationCurve = null;

        public delegate void SpinStartedDelegate();
        public delegate void SpinFinishedDelegate();
        public delegate void SpinBlockedDelegate();

        private SpinStartedDelegate spinStartedDelegate;
        private SpinFinishedDelegate spinFinishedDelegate;
        private SpinBlockedDelegate spinBlockedDelegate;

        private IEnumerator outerWheelRotation;
        private IEnumerator innerWheelRotation;

        Vector2 dragAmount;
        Vector2 dragBeginPosition;
        Vector2 origin;

        bool dragEnabled;
        float duration;

        public void Initialize(SpinStartedDelegate spinStarted, SpinFinishedDelegate spinFinished, SpinBlockedDelegate spinBlocked)
        {
            // All pointer angles are measured around this screen-centre point.
            origin = new Vector2(ViewUtil.ScreenWidth * 0.5f, ViewUtil.ScreenHeight * 0.5f);
            dragEnabled = false;
            spinStartedDelegate = spinStarted;
            spinFinishedDelegate = spinFinished;
            spinBlockedDelegate = spinBlocked;
        }

        public void EnableRotation()
        {
            dragEnabled = true;
            handSwipe.SetActive(true);
        }

        #region Drag Handling
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Runs without the enabled check, so every drag starts from a zero total.
            dragAmount = Vector2.zero;
            dragBeginPosition = eventData.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if(!DragEnabled())
            {
                return;
            }

            dragAmount += eventData.delta;

            Vector2 currentPos = eventData.position - origin;
            Vector2 lastPos = currentPos - eventData.delta;
            // Despite the names, lastAngle is the pointer's current angle and current is the
            // previous one, so delta is this event's angle change; negative means clockwise.
            float lastAngle = Mathf.Atan2(currentPos.y, currentPos.x) * Mathf.Rad2Deg;
            float current = Mathf.Atan2(lastPos.y, lastPos.x) * Mathf.Rad2Deg;
            float delta = lastAngle - current;

            // Only clockwise motion turns the outer wheel; counter-clockwise motion is ignored.
            if(delta < 0)
            {
                outerWheel.Rotate(Vector3.forward, delta);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // A release while dragging is off or a spin is running reports a blocked spin.
            if(!DragEnabled())
            {
                if(null != spinBlockedDelegate)
                {
                    spinBlockedDelegate();
                }
                return;
            }

            // A summed drag shorter than about 54.8 pixels (squared length 3000) is ignored with
            // no callback; back-and-forth motion cancels out in the sum.
            if(dragAmount.sqrMagnitude < 3000f)
            {
                return;
            }

            // Check if user released to right direction
            Vector2 currentPos = eventData.position - origin;
            Vector2 origPos = dragBeginPosition - origin;
            float current = Mathf.Atan2(currentPos.y, currentPos.x) * Mathf.Rad2Deg;
            float start = Mathf.Atan2(origPos.y, origPos.x) * Mathf.Rad2Deg;
            // Net angle from press to release; a positive, counter-clockwise result cancels the
            // spin with no callback.
            float delta = current - start;

            if(delta > 0)
            {
                return;
            }

            handSwipe.SetActive(false);

            // Disabled before spinning so no new drag is accepted until EnableRotation is called
            // again.
            dragEnabled = false;
            StartDummyDrag();

            if(null != spinStartedDelegate)
            {
                spinStartedDelegate();
            }
        }
        #endregion

        private bool DragEnabled()
        {
            // The coroutine fields double as busy flags: while either is set, dragging is refused.
            return outerWheelRotation == null && innerWheelRotation == null && dragEnabled;
        }

        private void StartDummyDrag()
        {
            // Spins until StartRealRotation is called: the outer wheel turns clockwise and the
            // inner one counter-clockwise at 3° per frame, with the lights turning the opposite
            // way.
            outerWheelRotation = DummyRotate(outerWheel, outerWheelLights, true);
            StartCoroutine(outerWheelRotation);
            innerWheelRotation = DummyRotate(innerWheel, innerWheelLights, false);
            StartCoroutine(innerWheelRotation);
        }

        private void StopDummyDrag()
        {

            // The fields stay set after stopping; the real rotation coroutines replace them.
            if(outerWheelRotation != null)
            {
                StopCoroutine(outerWheelRotation);
            }

            if(innerWheelRotation != null)
            {
                StopCoroutine(innerWheelRotation);
            }
        }

        public float StartRealRotation(int outerWheelTarget, int innerWheelTarget)
        {
            StopDummyDrag();
            // The outer wheel must start first: its coroutine runs synchronously up to its first
            // yield, which sets duration before the inner one reads it and before it is returned.
            StartCoroutine(StartOuterWheelRotation(outerWheelTarget));
            StartCoroutine(StartInnerWheelRotation(innerWheelTarget));
            return duration;
        }

        private IEnumerator StartOuterWheelRotation(int index)
        {
            float currentAngle = outerWheel.eulerAngles.z;
            // Ends at index*30° after at least one full clockwise turn: index 5 from 10° gives
            // 220, which is raised to 580 and ends at -570, the same as 150°, over 580/85 ≈ 6.8 s.
            float targetAngle = 360 - (index * 30) + currentAngle;

            if(targetAngle < 360)
            {
                targetAngle += 360;
            }

            duration = targetAngle / 85f;

            outerWheelRotation = RotateAngle(outerWheel, outerWheelLights, targetAngle, currentAngle, true, duration);
            yield return StartCoroutine(outerWheelRotation);

            outerWheelRotation = null;

            if(null != spinFinishedDelegate)
            {
                spinFinishedDelegate();
            }
        }

        private IEnumerator StartInnerWheelRotation(int index)
        {
            float currentAngle = innerWheel.eulerAngles.z;
            // Counter-clockwise sweep ending at index*45° plus two turns; the shared duration
            // makes both wheels finish together, but only the outer wheel reports completion.
            float targetAngle = 720 + (index * 45) - currentAngle;

            innerWheelRotation = RotateAngle(innerWheel, innerWheelLights, targetAngle, currentAngle, false, duration);
            yield return StartCoroutine(innerWheelRotation);

            innerWheelRotation = null;
        }

        private IEnumerator RotateAngle(Transform wheel, Transform lights, float targetAngle, float startAngle, bool clockwise, float duration)
        {
            float currentDuration = 0f;

            while(currentDuration <= duration)
            {
                currentDuration += Time.deltaTime;

                float ratio = Mathf.Clamp(currentDuration / duration, 0f, 1f);
                // rotationCurve maps elapsed time to the fraction of targetAngle covered; the
                // lights get the negated angle.
                float frameChange = rotationCurve.Evaluate(ratio) * targetAngle;
                float currentAngle = startAngle + (clockwise ? -frameChange : frameChange);

                wheel.localRotation = Quaternion.Euler(0f, 0f, currentAngle);
                lights.localRotation = Quaternion.Euler(0f, 0f, -currentAngle);

                yield return null;
            }

            // Snaps the wheel to its exact end angle whatever the curve gives at 1; the lights are
            // left at their last frame.
            wheel.localRotation = Quaternion.Euler(0f, 0f, startAngle + (clockwise ? -targetAngle : targetAngle));
        }

        private IEnumerator DummyRotate(Transform wheel, Transform lights, bool clockwise)
        {
            Vector3 rotation = new Vector3(0f, 0f, clockwise ? -3f : 3f);

            while(true)
            {
                wheel.Rotate(rotation);
                lights.Rotate(-rotation);
                yield return null;
            }
        }
    }
}
