/*
 * Wraps the chat input field: Show fills and focuses it with a draft, GetText reads it back, and
 * OnValueChanged enables sending only for non-empty text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class KeyboardChatView : MonoBehaviour
    {
        [SerializeField] private InputField inputField;
        [SerializeField] private Text placeholderText;
        [SerializeField] private Button sendButton;

        public void Show(string message)
        {
            inputField.gameObject.SetActive(true);
            inputField.text = message;
            // Selecting focuses the field so typing can continue at once.
            inputField.Select();
        }

        public void SetPlaceholder(string placeholder)
        {
            placeholderText.text = placeholder;
        }

        public string GetText()
        {
            return inputField.text;
        }

        public void OnValueChanged(string text)
        {
            sendButton.interactable = !string.IsNullOrEmpty(text);
        }
    }
}
