/*
 * Fills four rule panels with fixed text on start and shows at most one panel at a time when an
 * info button is pressed. Closing runs a single guarded coroutine: it shrinks the object to zero,
 * tells the wheel to close its rules, then restores full scale so the next open starts at normal
 * size.
 */
using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class WheelOfFortuneInfo : MonoBehaviour
	{
		[SerializeField] 
		private WheelSubInfo[] subInfos;
		[SerializeField] 
		private wheeloffortune.WheelOfFortune wheeloffortune;

		private IEnumerator closeAnimation;
		
		private void Start()
		{
			// Expects subInfos to hold at least four entries; with fewer, Start throws.
			subInfos[0].description.text = "You can check your challenges on the Lucky Spin, and while at the table.";
			subInfos[1].description.text = "Complete all easy \"FREE SPIN Challenges\" to win one of the coins rewards on the pink wheel.";
			subInfos[2].description.text = "Complete all \"BOOSTER WHEEL Challenges\" to increase your bounty & get much more rewards on yellow wheel.";
			subInfos[3].description.text = "Complete All Challenges on \"FREE SPIN\" and \" BOOSTER WHEEL\" to get Your Spin & Amazing Rewards.";
		}

		public void InfoButtonPressed(int index)
		{
			for (int i = 0, count = subInfos.Length; i < count; i++)
			{
				// An index outside the array hides every panel.
				subInfos[i].descriptionPanel.SetActive(i == index);
			}
		}
		
		public void CloseInfoButtonPressed()
		{
			for (int i = 0, count = subInfos.Length; i < count; i++)
			{
				subInfos[i].descriptionPanel.SetActive(false);
			}
		}
		
		public void CloseButtonPressed()
		{
			// Presses are ignored while a close is running; CloseAnimation clears the field when
			// it ends.
			if (closeAnimation != null)
			{
				return;
			}
			
			closeAnimation = CloseAnimation();
			StartCoroutine(closeAnimation);
		}

		private IEnumerator CloseAnimation()
		{
			const float duration = 0.25f;
			yield return StartCoroutine(util.ViewUtil.ScaleCoroutine(gameObject, GinRummyConstants.VECTOR_ZERO, duration));
			wheeloffortune.RulesCloseButtonPressed(duration);
			transform.localScale = GinRummyConstants.VECTOR_ONE;
			closeAnimation = null;
		}
	}
}
