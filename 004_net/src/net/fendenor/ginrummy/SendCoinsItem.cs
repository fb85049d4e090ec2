/*
 * Fills a recycled friend cell from SendCoinsData: it renames the cell and its button after the
 * friend's uid, clears old content with Reset, then sets the short name, asks for the picture and
 * sets whether the button can be pressed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// One friend row of the send-coins tab. Cells are recycled, so every Initialize starts with
    /// Reset.
    /// </summary>
    public class SendCoinsItem : InboxBaseItem<SendCoinsData>
    {
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private RawImage playerImage;
        [SerializeField] private Button sendButton;

        public override void Initialize(SendCoinsData data)
        {
            // For uid 42 the cell becomes SendCoins#42 and its button SendCoinsButton#42.
            // data.friend must not be null, since it is first read here.
            name = string.Format("SendCoins#{0}", data.friend.uid);
            sendButton.gameObject.name = string.Format("SendCoinsButton#{0}", data.friend.uid);

            Reset();

            nameText.text = data.friend.GetShortName();
            if (requestProfilePicture != null)
            {
                requestProfilePicture(data.friend.uid, playerImage);
            }

            // When sendable is false the row still shows, but its button cannot be pressed.
            if (data.sendable)
            {
                EnableButton();
            }
            else
            {
                DisableButton();
            }
        }

        public void EnableButton()
        {
            sendButton.interactable = true;
        }

        public void DisableButton()
        {
            sendButton.interactable = false;
        }

        public override void Reset()
        {
            ResetSlideGroupPosition();
            if (resetProfilePicture != null)
            {
                resetProfilePicture(playerImage);
            }
        }
    }
}
