/*
 * Holds an unlock button's label, its gem amount text and the FeatureUnlock it stands for, set
 * from code.
 */
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class UnlockFeatureButton : MonoBehaviour
	{
		public TextMeshProUGUI buttonText;
		public TextMeshProUGUI gemAmountText;
		[HideInInspector] public FeatureUnlock featureUnlock;
	}
}
