/*
 * Scales the alpha or brightness of every Graphic under this object relative to the colour each
 * had when Start ran. Start records each child Graphic, inactive ones included, with its starting
 * colour. SetAlpha and SetDarkness compute from those stored colours, so repeated calls do not
 * compound. A call made before Start is stored and replayed when Start finishes; only the latest
 * such call is kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.util
{
    public class ColorManipulator : MonoBehaviour
    {
        /// <summary>
        /// Starting colour of each Graphic, captured once in Start.
        /// </summary>
        private Dictionary<Graphic, Color> graphics;

        /// <summary>
        /// Holds the latest SetAlpha or SetDarkness call made before Start; each new early call
        /// replaces the one before.
        /// </summary>
        private Action awaitingFunctionCall;

        private void Start()
        {
            graphics = new Dictionary<Graphic, Color>();
            Graphic[] componentsInChildren = GetComponentsInChildren<Graphic>(true);
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                graphics.Add(componentsInChildren[i], GetColor(componentsInChildren[i]));
            }
            if (awaitingFunctionCall != null)
            {
                awaitingFunctionCall();
                awaitingFunctionCall = null;
            }
        }

        private void OnDestroy()
        {
            if (graphics != null)
            {
                graphics.Clear();
            }
        }
        
        public void SetAlpha(float alpha)
        {
            // Before Start has filled the dictionary, the call is saved for Start to replay.
            if (graphics == null || graphics.Count == 0)
            {
                awaitingFunctionCall = delegate ()
                {
                    SetAlpha(alpha);
                };
                return;
            }
            using (Dictionary<Graphic, Color>.Enumerator enumerator = graphics.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<Graphic, Color> keyValuePair = enumerator.Current;
                    Color color = keyValuePair.Value;
                    // For example, a stored alpha of 0.8 with alpha 0.5 gives 0.4; RGB stays at
                    // the stored values.
                    color.a = alpha * keyValuePair.Value.a;
                    SetColor(keyValuePair.Key, color);
                }
            }
        }

        public void SetDarkness(float darkness)
        {
            if (graphics == null || graphics.Count == 0)
            {
                awaitingFunctionCall = delegate ()
                {
                    SetDarkness(darkness);
                };
                return;
            }
            using (Dictionary<Graphic, Color>.Enumerator enumerator = graphics.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<Graphic, Color> keyValuePair = enumerator.Current;
                    // Starts from the live colour so the current alpha is kept, and only RGB is
                    // rebuilt: darkness 0.5 turns a stored (1, 0.6, 0.2) into (0.5, 0.3, 0.1).
                    Color color = keyValuePair.Key.color;
                    color.r = darkness * keyValuePair.Value.r;
                    color.g = darkness * keyValuePair.Value.g;
                    color.b = darkness * keyValuePair.Value.b;
                    SetColor(keyValuePair.Key, color);
                }
            }
        }

        /// <summary>
        /// Lerps the alpha from iAlpha to fAlpha through SetAlpha over duration, passing the
        /// optional curve and callback on to ViewUtil.BaseCoroutine.
        /// </summary>
        public IEnumerator FadeCoroutine(float iAlpha, float fAlpha, float duration, AnimationCurve interpolation = null, Action callback = null)
        {
            PeakCoroutine fade = new PeakCoroutine((t) =>
            {
                float a = Mathf.Lerp(iAlpha, fAlpha, t);
                this.SetAlpha(a);
            });
            yield return ViewUtil.BaseCoroutine(fade, duration, interpolation, callback);
        }

        private Color GetColor(Graphic graphic)
        {
            // Reads the colour through the TextMeshProUGUI type when the graphic is one, and
            // through Graphic otherwise; SetColor below mirrors this.
            if (graphic is TextMeshProUGUI)
            {
                TextMeshProUGUI textMeshProUGUI = (TextMeshProUGUI)graphic;
                return textMeshProUGUI.color;
            }
            return graphic.color;
        }

        private void SetColor(Graphic graphic, Color color)
        {
            if (graphic is TextMeshProUGUI)
            {
                TextMeshProUGUI textMeshProUGUI = (TextMeshProUGUI)graphic;
                textMeshProUGUI.color = color;
                return;
            }
            graphic.color = color;
        }
    }
}
