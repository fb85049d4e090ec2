/*
 * A top slider notification with a message and an icon; SetView fills both, and the two public
 * sprites are icons callers can pass in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
	public class WheelOfFortuneNotificationView : TopSlider
	{
		[SerializeField] 
		private TextMeshProUGUI text;
		[SerializeField] 
		private Image icon;
		public Sprite samSad;
		public Sprite samWink;
		
		public void SetView(string message, Sprite iconSprite)
		{
			text.text = message;
			icon.sprite = iconSprite;
		}
	}
}
