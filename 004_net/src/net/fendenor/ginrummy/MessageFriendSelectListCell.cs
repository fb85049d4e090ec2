/*
 * One scroller row with up to three friend slots for the friend picker. UpdateCell fills a slot
 * and remembers its friend, so each per-slot button handler can pass that friend to the action set
 * by SetAction. ResetCell hides every slot before a row is refilled.
 */
using System;
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class MessageFriendSelectListCell : EnhancedScrollerCellView 
    {
		public RawImage[] playerImages;
		[SerializeField]
		private GameObject[] subCells;
		[SerializeField]
		private TextMeshProUGUI[] playerNames;
		[SerializeField]
		private TextMeshProUGUI[] playerChips;
		[SerializeField]
		private TextMeshProUGUI[] playerLevels;
        [SerializeField]
        private Image[] cellBackgrounds;
        [SerializeField]
        private Color[] cellColors;

        private Action<Friend> buttonTappedAction;
        /// <summary>
        /// Sized for three slots to match the three button handlers. ResetCell hides slots but
        /// keeps these entries.
        /// </summary>
        private Friend[] friends = new Friend[3];

        public void SetAction(Action<Friend> buttonTappedAction)
        {
            this.buttonTappedAction = buttonTappedAction;
        }

        public void UpdateCell(Friend friend, int subIndex, int index)
		{
            friends[subIndex] = friend;
			subCells[subIndex].SetActive(true);
			playerNames[subIndex].text = friend.GetShortName();
			playerChips[subIndex].text = TextUtil.GetFormattedChipString(friend.chips);
	        playerLevels[subIndex].text = friend.level.ToString();
            // The colour is picked by index modulo the colour count; with 2 colours, friends at
            // even indexes share the first colour.
            cellBackgrounds[subIndex].color = cellColors[index % cellColors.Length];
		}

		public void ResetCell()
		{
			for (var subCellIndex = 0; subCellIndex < subCells.Length; subCellIndex++)
			{
				subCells[subCellIndex].SetActive(false);
			}
		}

        public void OnButtonPressedFirstUser()
        {
            buttonTappedAction.Invoke(friends[0]);
        }

		public void OnButtonPressedSecondUser()
        {
            buttonTappedAction.Invoke(friends[1]);
		}

		public void OnButtonPressedThirdUser()
        {
            buttonTappedAction.Invoke(friends[2]);
		}
	}
}
