/*
 * Shows the login legal notice with two tappable TextMeshPro links and opens the matching legal
 * page when one is clicked. The notice is hidden once a stored preference says it has already been
 * shown.
 */
using System;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy
{
    public class LegalLinks : strange.extensions.mediation.impl.View, IPointerClickHandler
    {
        [SerializeField] private TextMeshProUGUI legalText;

        private const int TosLinkIndex = 0;
        private const int TosPpIndex = 1;
       
        [Inject]
        public AppModel AppModel { get; set; }
        protected override void Awake()
        {
            base.Awake();
            legalText.text = "By tapping a login button, you agree to Wellezo's <color=#f49b42><link=\"tos\"><u>Terms of Service</u></link></color> and" +
                                  "\n acknowledge our <color=#f49b42><link=\"pp\"><u>Privacy Policy</u></link></color> applies.";
            // The text is set before this check, so a hidden notice still holds the full link
            // markup.
            if (PlayerPrefs.GetInt("LegalWarningShownPlayerPrefsKey") == 1)
                legalText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Finds which link lies under the pointer. The returned index follows the link order in
        /// the text: 0 is "tos" and 1 is "pp".
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(legalText, Input.mousePosition, null);
            switch (linkIndex)
            {
                // A miss returns -1, which matches neither case, so clicks outside the links do
                // nothing.
                case TosLinkIndex:
                    // AppModel.LegalUrl is a format string; the link id fills its {0} slot.
                    Application.OpenURL(String.Format(AppModel.LegalUrl, "tos"));
                    break;
                case TosPpIndex:
                    Application.OpenURL(String.Format(AppModel.LegalUrl, "pp"));
                    break;
            }
        }
    }
}
