/*
 * Darkens a set of UI graphics by multiplying each one's original RGB by a factor while keeping
 * its alpha. The original colors are captured once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace net.fendenor.ginrummy {
	public class NewColorManipulator : MonoBehaviour {
		
		[SerializeField]
		private Graphic[] graphics;
		private Color[] originalColors;

		private float currentDarkness;

		private void Awake() {
			if (originalColors == null) {
				originalColors = new Color[graphics.Length];
				for(int i = 0; i < originalColors.Length; i++) {
					originalColors [i] = graphics [i].color;
				}
			}
		}

		public void SetDarkness(float darknessValue) {

			// Requests within 0.08 of the last applied value are skipped. At 0.5, a request of
			// 0.55 does nothing and 0.6 applies. currentDarkness starts at 0, so a first call of
			// 0.05 is ignored.
			if (Math.Abs(currentDarkness - darknessValue) < 0.08f) {
				return;
			}

			for(int i = 0; i < graphics.Length; i++) {
				Graphic graphic = graphics [i];
				Color originalColor = originalColors [i];
				Color color = new Color (originalColor.r * darknessValue, originalColor.g * darknessValue, originalColor.b * darknessValue, originalColor.a);
				currentDarkness = darknessValue;
				SetColor(graphic, color);
			}
		}

		private void SetColor(Graphic graphic, Color color) {
			var tmpGUI = graphic as TextMeshProUGUI;
			if (tmpGUI != null) {
				tmpGUI.color = color;
			} else {
				graphic.color = color;
			}
		}
	}
}
