/*
 * Shows one player in a challenge list row. SetData writes the labels, accessories, row colour and
 * challenge button state from a ChallengeUser, and pressing the button passes the stored uid to
 * challengeCellDelegate. The owning list sets the delegate and calls Reset when the row scrolls
 * out of view, which clears the avatar and enables the button again.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using TMPro;
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.util;
using UnityEngine.UI;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy 
{
public class ChallengeCell : EnhancedScrollerCellView
{
    public delegate void ChallengeCellDelegate(long uid);
    public delegate void ChallengeMockCellDelegate();

    public ChallengeCellDelegate challengeCellDelegate;
    public ChallengeMockCellDelegate challengeMockCellDelegate;

    public Image background;
    public Image offlineIndicator;
    public Image onlineIndicator;

    public RawImage avatar;

    public TextMeshProUGUI levelText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI chipsText;
    public TextMeshProUGUI buttonText;
    public Button challengeButton;

    [Header("Accessories")]
    [SerializeField]
    private Crown crown;

    [SerializeField]
    private Flag flag;

    [SerializeField]
    private Image ringBorder;

    [SerializeField]
    private Image winStreakImage;
    
    /// <summary>
    /// Set by SetData and passed to challengeCellDelegate when the button is pressed.
    /// </summary>
    long uid;

    /// <summary>
    /// The button is disabled first, so repeated taps can't send more than one challenge from this
    /// row until SetData or Reset enables it again.
    /// </summary>
    public void ChallengeButtonPressed()
    {
        challengeButton.interactable = false;

        if (challengeCellDelegate != null)
        {
            challengeCellDelegate(uid);
        }
    }

    public void ChallengeMockButtonPressed()
    {
        if (challengeMockCellDelegate != null)
        {
            challengeMockCellDelegate();
        }
    }

    void SetAccessories(User user)
    {
        flag.Show(user);
        crown.Show(user, CrownSize.Small);
        ShowWinStreak(user);
    }

    /// <summary>
    /// Exactly one of the ring border and the win-streak image is shown; a null user, or one not on
    /// fire, gets the plain ring.
    /// </summary>
    void ShowWinStreak(User user)
    {
        if (user != null && user.isOnFire) 
        {
            ringBorder.enabled = false;
            winStreakImage.enabled = true;
        }
        else 
        {
            ringBorder.enabled = true;
            winStreakImage.enabled = false;
        }
    }

    /// <summary>
    /// The Players tab hides both status indicators and enables the button only if no challenge was
    /// sent. The Friends tab checks in a fixed order (offline, not enough chips, already in a game,
    /// else challengeable), and the first match sets the indicators, button colour and label. Each
    /// of these branches sets interactable outright, replacing the value set from challengeSent.
    /// The background alternates on cellIndex % 2.
    /// </summary>
    public void SetData(ChallengeUser data, int cellIndex, bool challengeSent, ChallengeTab.TabType tabType)
    {
        uid = data.uid;

        // Set Labels
        levelText.text = data.level.ToString();
        nameText.text = data.name;
        chipsText.text = TextUtil.GetFormattedChipString(data.chips, ",", false, true, true, false);
        SetAccessories(data);

        // Set Challenge button statuses
        challengeButton.interactable = !challengeSent;

        // Set background colors
        background.color = GinRummyConstants.BOTTOM_TAB_BG_COLORS[cellIndex % 2];

        // Setup button elements
        if (tabType == ChallengeTab.TabType.Players)
        {
            offlineIndicator.gameObject.SetActive(false);
            onlineIndicator.gameObject.SetActive(false);

            challengeButton.interactable = !challengeSent;
            buttonText.text = "CHALLENGE";
            buttonText.fontSize = 40;
        }
        else
        {
            // Offline is checked first, so a friend who is offline and also short of chips shows
            // OFFLINE.
            if (!data.online) 
            {
                offlineIndicator.gameObject.SetActive(true);
                onlineIndicator.gameObject.SetActive(false);

                challengeButton.interactable = false;
                challengeButton.image.color = new Color(1, 0.19f, 0.17f);

                buttonText.text = "OFFLINE";
                buttonText.fontSize = 40;
            }
            else if (!data.containsSufficientChips)
            {
                offlineIndicator.gameObject.SetActive(false);
                onlineIndicator.gameObject.SetActive(true);

                challengeButton.interactable = false;
                challengeButton.image.color = new Color(0.82f, 0.82f, 0.82f);

                buttonText.text = "NOT ENOUGH\nCOINS";
                buttonText.fontSize = 32;
            }
            else if (data.isInTable)
            {
                offlineIndicator.gameObject.SetActive(false);
                onlineIndicator.gameObject.SetActive(true);

                challengeButton.interactable = false;
                challengeButton.image.color = new Color(0.23f, 1, 0f);

                buttonText.text = "IN GAME";
                buttonText.fontSize = 40;
            }
            else
            {
                offlineIndicator.gameObject.SetActive(false);
                onlineIndicator.gameObject.SetActive(true);

                challengeButton.interactable = true;
                challengeButton.image.color = new Color(0.23f, 1, 0f);

                buttonText.text = "CHALLENGE";
                buttonText.fontSize = 40;
            }
        }
    }

    /// <summary>
    /// Clears the avatar so a reused row doesn't keep the previous user's picture, and enables the
    /// button again.
    /// </summary>
    public void Reset(PictureUtil pictureUtil)
    {
        pictureUtil.ResetProfilePicture(avatar);
        challengeButton.interactable = true;
    }
}
}
