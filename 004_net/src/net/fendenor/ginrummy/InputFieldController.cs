/*
 * Debounces an input field. Each edit records the text and the time, and Update reports the latest
 * text through textUpdated once delay seconds pass without another change. Ending the edit reports
 * the text at once and drops any pending report, so the same text is not sent twice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class InputFieldController : MonoBehaviour
    {
        public delegate void InputFieldControllerDelegate(string inputText);

        [SerializeField]
        private float delay;
        private InputField inputField;

        private float lastValueChangedTime;
        private string lastValue;
        public InputFieldControllerDelegate textUpdated;

        private void Awake()
        {
            inputField = GetComponent<InputField>();
            inputField.onValueChanged.AddListener(OnValueChanged);
            inputField.onEndEdit.AddListener(OnEndEdit);
        }

        private void Update()
        {
            // A null lastValue means no report is pending.
            if (lastValue == null)
            {
                return;
            }
            if (Time.time - lastValueChangedTime >= delay)
            {
                if (textUpdated != null)
                {
                    textUpdated(lastValue);
                }
                lastValue = null;
            }
        }

        private void OnValueChanged(string inputText)
        {
            lastValue = inputText;
            lastValueChangedTime = Time.time;
        }

        private void OnEndEdit(string inputText)
        {
            if (textUpdated != null)
            {
                textUpdated(inputText);
            }
            lastValue = null;
        }
    }
}
