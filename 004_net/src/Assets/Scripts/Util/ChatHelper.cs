using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Sends the table chat typed or spoken in the attached ChatView. The game has no speech
    /// recognizer of its own, so speech input reports that it is unavailable and the player types
    /// instead.
    /// </summary>
    public class ChatHelper
    {
        public const string SpeechNotAvailableText = "Speech to text is not available on this device.";

        [Inject]
        public ChatRequestSignal chatRequestSignal { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        private ChatView view;

        public void AttachView(ChatView view)
        {
            this.view = view;
        }

        /// <summary>
        /// Blank messages are not sent.
        /// </summary>
        public void SendChatMessage(string message)
        {
            if (string.IsNullOrEmpty(message) || message.Trim().Length == 0)
            {
                return;
            }
            chatRequestSignal.Dispatch(message);
        }

        public void PerformVoiceChat()
        {
            logger.I("Speech chat requested; no speech recognizer is available.");
            if (view != null)
            {
                view.SetSpeechChatErrorText(SpeechNotAvailableText);
                view.StopSpeechChat(false);
            }
        }

        /// <summary>
        /// No recognition is ever started, so there is nothing to stop.
        /// </summary>
        public void StopSpeechChat()
        {
        }

        public void CancelSpeechChat()
        {
        }
    }
}
