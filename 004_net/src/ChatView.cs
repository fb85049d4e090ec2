/*
 * Drives the top chat panel, switching between a keyboard tab and a speech tab and passing their
 * text to the injected chat helper. OnEnable picks the tab from a PlayerPrefs key that
 * SendButtonPressed writes, so the panel reopens on the kind of input last used to send. An unsent
 * draft is held in incompleteMessage and put back into the keyboard field when the panel opens.
 * When an opponent's chat bubble shows, the panel steps aside and reopens once that bubble hides.
 * The speech methods near the end forward text, countdown and animation changes to the speech bar.
 */
using Assets.Scripts.Util;
using net.fendenor.ginrummy.signals;
using UnityEngine;

public class ChatView : net.fendenor.ginrummy.TopSlider
{
    [Inject] public ChatHelper chatHelper { get; set; }
    [Inject] public net.fendenor.ginrummy.GameModel gameModel { get; set; }
    [Inject] public net.fendenor.ginrummy.UserModel userModel { get; set; }
    [Inject] public ChatBubbleToggleSignal chatBubbleToggleSignal { get; set; }

    [SerializeField] private GameObject keyboardTab;
    [SerializeField] private GameObject speechTab;

    /// <summary>
    /// PlayerPrefs key holding keyboardChatType or speechChatType for the tab a message was last
    /// sent from.
    /// </summary>
    private const string lastSentMessageTypeKey = "LastSentMessageTypeKey";
    private const string keyboardChatType = "KeyboardChatType";
    private const string speechChatType = "SpeechChatType";

    private string placeholder;
    private string incompleteMessage = string.Empty;
    /// <summary>
    /// Set only when an opponent bubble forced the panel shut, so that bubble hiding reopens the
    /// panel only in that case.
    /// </summary>
    private bool closedForBubble;

    public net.fendenor.ginrummy.SpeechChatBar speechChatBar;
    public net.fendenor.ginrummy.KeyboardChatView keyboardChatView;

    protected override void OnEnable()
    {
        base.OnEnable();

        // A missing key counts as keyboard, so the first enable starts on the keyboard tab.
        if (!PlayerPrefs.HasKey(lastSentMessageTypeKey) || PlayerPrefs.GetString(lastSentMessageTypeKey).Equals(keyboardChatType))
        {
            ShowKeyboardChatBar();
        }
        else
        {
            ShowSpeechChatBar();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        chatHelper.StopSpeechChat();
    }

    protected override void Start()
    {
        base.Start();

        chatHelper.AttachView(this);
        chatBubbleToggleSignal.AddListener(OnChatBubbleToggle);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        chatBubbleToggleSignal.RemoveListener(OnChatBubbleToggle);
    }

    private void OnChatBubbleToggle(bool isOpponent, bool didShow)
    {
        // The draft is read from whichever tab is active so it can be restored when the bubble
        // hides.
        if (isOpponent && didShow && isOpen)
        {
            Close();

            closedForBubble = true;
            incompleteMessage = keyboardTab.activeSelf ? keyboardChatView.GetText() : speechChatBar.GetText();
        }
        else if (isOpponent && !didShow && closedForBubble)
        {
            Open(0.3f, 0f);
            closedForBubble = false;
        }
    }

    public void SetPlaceholder(string placeholder)
    {
        this.placeholder = placeholder;
    }

    public void SendButtonPressed()
    {
        string message = keyboardTab.activeSelf ? keyboardChatView.GetText() : speechChatBar.GetText();

        // Stored before sending so the next OnEnable reopens on the same tab.
        PlayerPrefs.SetString(lastSentMessageTypeKey, keyboardTab.activeSelf ? keyboardChatType : speechChatType);
        chatHelper.SendChatMessage(message);
        chatHelper.StopSpeechChat();
        Close();
    }

    public void CancelButtonPressed()
    {
        chatHelper.CancelSpeechChat();
        Close();
    }

    public void ShowSpeechChatBar()
    {
        keyboardTab.SetActive(false);
        speechTab.SetActive(true);

        speechChatBar.Show();

        // Switching to speech discards any keyboard draft and the pending placeholder.
        incompleteMessage = string.Empty;
        placeholder = null;

        // While closed, DidOpen starts voice chat instead once the panel opens.
        if (isOpen)
        {
            chatHelper.PerformVoiceChat();
        }
    }

    public void ShowKeyboardChatBar()
    {
        speechTab.SetActive(false);
        keyboardTab.SetActive(true);

        // The placeholder serves one showing only: a null or empty value falls back to the default
        // prompt, and it is cleared right after.
        keyboardChatView.SetPlaceholder(string.IsNullOrEmpty(placeholder) ? @"What's on your mind?" : placeholder);
        placeholder = null;

        // While closed, DidOpen restores the draft on open instead.
        if (isOpen)
        {
            keyboardChatView.Show(incompleteMessage);
            incompleteMessage = string.Empty;
        }

        chatHelper.StopSpeechChat();
    }

    public void StopSpeechChat(bool isTimedOut)
    {
        // Only a timeout while the speech tab is visible closes the panel; the animation and
        // countdown stop in every case.
        if (isTimedOut && speechTab.activeSelf)
        {
            Close();
        }

        speechChatBar.StopAnimate();
    }

    public void SetSpeechChatText(string text)
    {
        speechChatBar.SetText(text);
    }

    public void StartSpeechCountDown(int speechTimeoutSeconds)
    {
        speechChatBar.StartCountDown(speechTimeoutSeconds);
    }

    /// <summary>
    /// Writes the same text field SetSpeechChatText does, so the error replaces any recognised
    /// text.
    /// </summary>
    public void SetSpeechChatErrorText(string text)
    {
        speechChatBar.SetInfoText(text);
    }

    public void SpeechChatReadyToListen()
    {
        speechChatBar.StartAnimate();
        speechChatBar.SetInfoText("Speak & Send");
    }

    /// <summary>
    /// Runs the tab-specific start: voice chat for speech, draft restore for keyboard; the draft is
    /// cleared once shown so it is not restored twice.
    /// </summary>
    protected override void DidOpen()
    {
        if (speechTab.activeSelf)
        {
            chatHelper.PerformVoiceChat();
        }
        else
        {
            keyboardChatView.Show(incompleteMessage);
            incompleteMessage = string.Empty;
        }
    }
}
