/*
 * Fills one list row with an account's name, formatted chips and level, using two alternating
 * background shades. The callback handed to UpdateCell is stored and run when the row's select
 * button is tapped.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.test;
using net.fendenor.ginrummy.util;
using Random = UnityEngine.Random;

namespace net.fendenor.ginrummy
{
    public class AccountSelectionCell : EnhancedScrollerCellView
    {
        private static readonly Color lightColor = new Color(0.549019623f, 0.517647088f, 0.462745100f);
        private static readonly Color darkColor = new Color(0.466666669f, 0.443137258f, 0.384313732f);

        public TextMeshProUGUI nameText;
        public TextMeshProUGUI chipText;
        public TextMeshProUGUI levelText;
        public RawImage image;
        private Action OnClick;
        public void UpdateCell(UserAccount userAccount, int dataIndex, Action OnClick)
        {
            this.OnClick = OnClick;            
            // Alternating by dataIndex parity keeps the striping correct when the scroller reuses
            // cell objects for other rows.
            GetComponent<Image>().color = dataIndex % 2 == 0 ? lightColor : darkColor;
            
            nameText.text = userAccount.user.name;
            chipText.text = TextUtil.GetFormattedChipString(userAccount.user.chips);
            levelText.text = userAccount.user.level.ToString();
        }


        /// <summary>
        /// Runs the callback from the latest UpdateCell, so a reused cell acts for the row it
        /// currently shows.
        /// </summary>
        public void OnSelectButtonTapped()
        {
            OnClick();
        }
    }
}
