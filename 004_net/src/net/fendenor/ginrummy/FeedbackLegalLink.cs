/*
 * Shows a privacy notice with a rich-text link tagged "pp". A click anywhere on the component
 * opens AppModel.LegalUrl with "pp" put in its {0} placeholder. Which link was clicked is not
 * checked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy
{
    public class FeedbackLegalLink : strange.extensions.mediation.impl.View, IPointerClickHandler
    {
        [SerializeField] private TMPro.TextMeshProUGUI legalText;

        [Inject]
        public AppModel AppModel { get; set; }

        protected override void Awake()
        {
            base.Awake();

            legalText.text = "Your email address will be treated in accordance with our <color=#0370C0><link=\"pp\"><u>Privacy Policy</u></link></color>.";
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Application.OpenURL(string.Format(AppModel.LegalUrl, "pp"));
        }
    }
}
