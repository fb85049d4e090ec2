/*
 * Scroller cell for one inbox message that sizes its bubble to the text length and fills in the
 * sender's picture, short name, text and relative date.
 */
using EnhancedUI.EnhancedScroller;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public class MessageCell : EnhancedScrollerCellView
	{
        [SerializeField]
        private GameObject container;
		[SerializeField]
		private RawImage profileImage;
		[SerializeField]
		private TextMeshProUGUI nameText;
		[SerializeField]
		private TextMeshProUGUI messageText;
		[SerializeField]
		private TextMeshProUGUI dateText;

	    public void SetData(InboxMessage message, PictureUtil pictureUtil, EnhancedScroller scroller)
	    {
	        // The width is capped at the scroller's own width, and the height stays fixed at 185.
	        var width = Mathf.Min(GetCellWidth(message.text), scroller.GetComponent<RectTransform>().rect.width);
            container.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 185);
			pictureUtil.RequestUserIdProfilePicture(message.owner.uid, profileImage);
			nameText.text = message.owner.GetShortName();
			messageText.text = message.text;
			dateText.text = message.GetMessageDateText();
	    }

	    private float GetCellWidth(string messageText)
	    {
	        if (messageText.Length < 40)
	        {
	            return 894;
	        }
	        if (messageText.Length > 57)
	        {
	            return 1214;
	        }
	        // The width grows linearly from 894 at 40 characters to 1214 at 57 characters. For
	        // example, a 48-character text gets 8 × 320 / 17 + 894 ≈ 1044.6.
	        return (messageText.Length - 40) * (1214f - 894f) / (57 - 40) + 894;
	    }
	}
}
