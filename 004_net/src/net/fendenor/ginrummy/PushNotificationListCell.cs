/*
 * Shows one scroller row of up to three users, each sub-cell with the user's short name, formatted
 * chips, level, a background color and a selection toggle. The row keeps the users it shows so
 * RefreshCellView can resync the toggles after a bulk change. ResetCell runs before UpdateCell
 * fills the slots.
 */
using EnhancedUI.EnhancedScroller;
using net.fendenor.ginrummy.extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class PushNotificationListCell : EnhancedScrollerCellView
    {
        public RawImage[]                playerImages;
        public Toggle[]                  cellToggles;
        [SerializeField] private GameObject[]     subCells;
        [SerializeField] private TextMeshProUGUI[] playerNames;
        [SerializeField] private TextMeshProUGUI[] playerChips;
        [SerializeField] private TextMeshProUGUI[] playerLevels;
        [SerializeField] private Image[]         cellBackgrounds;
        [SerializeField] private Color[]         cellColors;
 
        /// <summary>
        /// Slot i holds the user shown in sub-cell i, or null when that slot is empty; the array
        /// has room for three.
        /// </summary>
        private PushNotificationListUser[] users = new PushNotificationListUser[3];
        
        public void UpdateCell(PushNotificationListUser user, int subIndex, int index)
        {
            subCells[subIndex].SetActive(true);
            users[subIndex] = user;
            
            playerNames[subIndex].text  = user.GetShortName();
            playerChips[subIndex].text  = user.GetChipsWithFormat();
            playerLevels[subIndex].text = user.level.ToString();
            // index is the user's position in the whole list, so with two colors and three columns
            // row 0 gets colors 0,1,0 and row 1 gets 1,0,1.
            cellBackgrounds[subIndex].color = cellColors[index % cellColors.Length];
            cellToggles[subIndex].isOn = user.selected;
        }
        
        public void ResetCell()
        {
            for (int i = 0; i < subCells.Length; i++)
            {
                subCells[i].SetActive(false);
                users[i] = null;
            }
        }
        
        public override void RefreshCellView()
        {
            for (int i = 0; i < cellToggles.Length; i++)
            {
                if (users[i] != null)
                {
                    cellToggles[i].isOn = users[i].selected;
                }
            }
        }
    }
}
