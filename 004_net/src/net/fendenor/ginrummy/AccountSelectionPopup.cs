using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using UnityEngine.UI;

namespace net.fendenor.ginrummy {
    /// <summary>
    /// Lists the game accounts linked to the player's platform account and lets the player pick one to continue with.
    /// </summary>
    public class AccountSelectionPopup : Popup, IEnhancedScrollerDelegate {

        /// <summary>
        /// Drives both header and click handling: only GameCenter has its own click path, and any
        /// value other than GameCenter or Amazon gets the Google header.
        /// </summary>
        public enum PlatformType
        {
            Google,
            GameCenter,
            Amazon,
        }

        #region Public Variables

        public EnhancedScroller scroller;
        public TextMeshProUGUI headerText;
        public AccountSelectionCell accountSelectionCellPrefab;

        #endregion

        #region Public Properties

        [Inject]
        public PictureUtil pictureUtil { get; set; }

		[Inject]
		public LoadingWidgetController loadingWidgetController{ get; set; }

        [Inject]
        public VendorIdHelper VendorIdHelper { get; set; }

        [Inject]
        public SaveDeviceIdSignal SaveDeviceIdSignal { get; set; }
        
        [Inject]
        public AndroidThirdPartyAccount AndroidThirdPartyAccount {get; set; }

        #endregion

        #region
        private List<UserAccount> accountSelectData;
        private PlatformType platformType;
        [SerializeField] private Image platformImage;
        [SerializeField] private Sprite googleIcon;
        [SerializeField] private Sprite gameCircleIcon;
        [SerializeField] private Sprite gameCenterIcon;
        [SerializeField] private TextMeshProUGUI infoText;
        #endregion

        #region Public Methods

		/// <summary>
		/// UpdateHeader reads accountSelectData[0], so the list must hold at least one account. The
		/// data is stored before the scroller delegate is set, so the scroller finds it ready.
		/// </summary>
		public void SetData(List<UserAccount> accountSelectData, PlatformType platformType) {
            this.accountSelectData = accountSelectData;
            this.platformType = platformType;

            UpdateHeader();

            scroller.Delegate = this;
		}
        #endregion

        #region EnhancedScroller Handlers
        /// <summary>
        /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
        /// </summary>
        /// <param name="scroller">The scroller that is requesting the data size</param>
        /// <returns>The number of cells</returns>
        public int GetNumberOfCells(EnhancedScroller scroller) {
            return accountSelectData.Count;
        }


        /// <summary>
        /// This tells the scroller what the size of a given cell will be. Cells can be any size and do not have
        /// to be uniform. For vertical scrollers the cell size will be the height. For horizontal scrollers the
        /// cell size will be the width.
        /// </summary>
        /// <param name="scroller">The scroller requesting the cell size</param>
        /// <param name="dataIndex">The index of the data that will be associated with this cell. Note that this
        /// will not always be sequential ranging from 0 to NumberOfCells-1. The dataIndex is dependent upon the
        /// index you passed when calling ReloadData or returning something from DataDidChange.</param>
        /// <returns>The cell size</returns>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            // Every row has the same fixed size of 240, whatever the data index.
            return 240;
        }

        /// <summary>
        /// Gets the cell to be displayed. You can have numerous cell types, allowing variety in your list. 
        /// Some examples of this would be headers, footers, and other grouping cells.
        /// </summary>
        /// <param name="scroller">The scroller requesting the cell</param>
        /// <param name="dataIndex">The index of the data that will be associated with this cell. Note that this
        /// will not always be sequential ranging from 0 to NumberOfCells-1. The dataIndex is dependent upon the
        /// index you passed when calling ReloadData or returning something from DataDidChange.</param>
        /// <param name="cellIndex">The index of the list. This will likely be different from the dataIndex if the
        /// scroller is looping or paging. This index is the row or column that the cell will appear in</param>
        /// <returns></returns>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {

            var cellView = scroller.GetCellView(accountSelectionCellPrefab) as AccountSelectionCell;

            // The lambda captures dataIndex, so a click selects the account at the index this cell
            // was filled with.
            cellView.UpdateCell(accountSelectData[dataIndex], dataIndex, () => OnClick( accountSelectData[dataIndex] ));
            pictureUtil.RequestUserProfilePicture(accountSelectData[dataIndex].user, cellView.image);

            return cellView;
        }
        #endregion

        /// <summary>
        /// GameCenter accounts go to VendorIdHelper. Every other platform stores the device id on
        /// AndroidThirdPartyAccount before SaveDeviceIdSignal is dispatched. The popup is dismissed
        /// in every case.
        /// </summary>
        private void OnClick(UserAccount userAccount)
        {
            switch (platformType)
            {
                case PlatformType.GameCenter:
                    VendorIdHelper.SelectGameCenterIdAccount(userAccount.device_id);
                    break;
                default:
                    logger.I("Selected user is " + userAccount.user.GetShortName() + " with deviceID " + userAccount.device_id);
                    AndroidThirdPartyAccount.SelectedDeviceId = userAccount.device_id;
                    SaveDeviceIdSignal.Dispatch();
                    break;
            }
            
            Dismiss();
        }

		protected override void OnActivate()
		{   
			base.OnActivate();
			// Each activation scrolls the list back to its start.
			this.scroller.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
		}

		private void UpdateHeader()
		{
           
            // The greeting uses the first account's user name.
            headerText.text = "WELCOME, " + accountSelectData[0].user.name; 

            switch (platformType)
            {
                case PlatformType.GameCenter:
                    platformImage.sprite = gameCenterIcon;
                    infoText.text = string.Format("There are multiple Gin Rummy Plus accounts connected to your {0} account. Which one you like to choose to continue with?", "Game Center");
                    break;
                case PlatformType.Amazon:
                    platformImage.sprite = gameCircleIcon;
                    infoText.text = string.Format("There are multiple Gin Rummy Plus accounts connected to your {0} account. Which one you like to choose to continue with?", "Game Circle");
                    break;
                default:
                    platformImage.sprite = googleIcon;
                    infoText.text = string.Format("There are multiple Gin Rummy Plus accounts connected to your {0} account. Which one you like to choose to continue with?", "Google Play");
                    break;
            }
		}
	}
}
