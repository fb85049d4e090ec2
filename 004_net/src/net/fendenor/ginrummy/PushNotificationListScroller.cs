/*
 * Feeds the push-notification user list into an EnhancedScroller as rows of three users and tracks
 * which users are selected. SetScrollerData replaces the full list, and Filter switches the
 * scroller to a case-insensitive name match. Both lists hold the same user objects, so a toggle
 * changed in a filtered row also changes that user in the full list. Each toggle writes its user's
 * selected flag, plays a rate-limited click and refreshes the select-all counter, which always
 * counts the full list, as GetSelectedUserIDs does.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.extensions;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Object = System.Object;

namespace net.fendenor.ginrummy
{
    public class PushNotificationListScroller : View, IEnhancedScrollerDelegate
    {
        [SerializeField] private EnhancedScroller         scroller;
        [SerializeField] private PushNotificationListCell pushNotificationListCellPrefab;
        [SerializeField] private TextMeshProUGUI          selectAllText;
        
        public const  int                                 ColumnCount          = 3;
        public const  float                               ColumnHeight         = 160;
        
        private const float                               SoundEffectInterval  = 0.1f;
        
        [Inject] public PictureUtil                       PictureUtil { get; set; }
        [Inject] public IAudioManager                     AudioManager  { get; set; }
        
        public List<PushNotificationListUser> UnfilteredList    { get; private set; }
        public List<PushNotificationListUser> FilteredList      { get; private set; }
        
        /// <summary>
        /// Once Filter runs, rows come from FilteredList until ResetDataAndView clears the flag.
        /// </summary>
        private bool                                    isFiltered;
        private float                                   latestSoundPlayTime;

        protected override void Awake()
        {
            base.Awake();
            scroller.Delegate = this;
            UnfilteredList = new List<PushNotificationListUser>();
            FilteredList = new List<PushNotificationListUser>();
        }
        
        public void SetScrollerData(List<PushNotificationListUser> list)
        {
            UnfilteredList = list;
            ReloadData();
            UpdateSelectAllToggle();
        }
        
        public void SetAllUserSelected(bool selected)
        {
            SelectAllUsers(selected);
            scroller.RefreshActiveCellViews();
        }
        
        public void Filter(string filter)
        {
            isFiltered = true;
            // Ordinal case-insensitive substring match; an empty filter keeps every user but still
            // leaves the view in filtered mode.
            FilteredList = UnfilteredList.FindAll(user => user.name.Contains(filter,
                                                      StringComparison.OrdinalIgnoreCase));
            ReloadData();
        }
        
        public void ResetDataAndView()
        {
            // Returns early when either list is null, such as after SetScrollerData received null.
            if (UnfilteredList == null || FilteredList == null)
            {
                return;
            }
            
            // This clears the list object given to SetScrollerData, not a copy.
            UnfilteredList.Clear();
            FilteredList.Clear();
            isFiltered = false;
            ReloadData();
        }
        
        public int GetNumberOfCells(EnhancedScroller enhancedScroller)
        {
            var dataLength = isFiltered ? FilteredList.Count : UnfilteredList.Count;
            // Rows of three, rounded up: 7 users give 3 rows, the last holding one user. The
            // divisor must match ColumnCount.
            return Mathf.CeilToInt(dataLength / 3f);
        }
        
        public float GetCellViewSize(EnhancedScroller enhancedScroller, int dataIndex)
        {
            return ColumnHeight;
        }
        
        public EnhancedScrollerCellView GetCellView(EnhancedScroller enhancedScroller, int dataIndex, int cellIndex)
        {
            var dataList = isFiltered ? FilteredList : UnfilteredList;
            var lastIndex = dataList.Count;
            // The scroller recycles cell views, so each one is reset before its slots are filled.
            var cellView  = scroller.GetCellView(pushNotificationListCellPrefab) as PushNotificationListCell;
            if (cellView == null)
            {
                return null;
            }
            
            cellView.ResetCell();
            for (int i = 0; i < ColumnCount; i++)
            {
                // Row 2 maps to data indices 6, 7 and 8; with 7 users, 7 and 8 are past the end
                // and skipped, leaving those sub-cells hidden by ResetCell.
                var subGroupDataIndex = dataIndex * ColumnCount + i;
                if (lastIndex - 1 < subGroupDataIndex)
                {
                    continue;
                }
                
                SetProfilePicture(dataList, subGroupDataIndex, cellView, i);
                // The listener is attached before UpdateCell sets the toggle, so setting isOn
                // fires it when the value changes, and it writes the same flag back to the user.
                AddToggleListener(dataList, subGroupDataIndex, cellView, i);
                cellView.UpdateCell(dataList[subGroupDataIndex], i, subGroupDataIndex);
            }
            
            return cellView;
        }
        
        public string GetSelectedUserIDs(out int selectedCount)
        {
            // Each selected uid is followed by a comma, so uids 5 and 9 give "5,9," with
            // selectedCount 2; no selection gives an empty string.
            selectedCount = 0;
            var sb = new StringBuilder();
            for (int i = 0; i < UnfilteredList.Count; i++)
            {
                var user = UnfilteredList[i];
                if (!user.selected)
                {
                    continue;
                }
                selectedCount++;
                
                sb.Append(user.uid);
                sb.Append(",");
            }
            
            return sb.ToString();
        }

        private void ReloadData()
        {
            scroller.ReloadData();
            scroller.ScrollPosition = 1f;
        }
        
        private void SetProfilePicture(List<PushNotificationListUser> dataList, int subGroupDataIndex, PushNotificationListCell view, int subGroupIndex)
        {
            PictureUtil.RequestUserIdProfilePicture(dataList[subGroupDataIndex].uid, view.playerImages[subGroupIndex]);
        }
        
        private void AddToggleListener(List<PushNotificationListUser> dataList, int subGroupDataIndex, PushNotificationListCell view, int subGroupIndex)
        {
            UnityAction<bool> listener = ToggleListener(dataList[subGroupDataIndex]);
            // A recycled toggle may still carry a listener bound to a user it showed before;
            // removing runtime listeners keeps each toggle writing only to its current user.
            view.cellToggles[subGroupIndex].onValueChanged.RemoveAllListeners();
            view.cellToggles[subGroupIndex].onValueChanged.AddListener(listener);
        }
        
        private void UpdateSelectAllToggle()
        {
            var selectedCount = GetSelectedUserCount();
            var totalCount    = UnfilteredList.Count;
            
            // Counts come from the full list even while filtered, e.g. "Select all (2/7)".
            selectAllText.text = $"Select all ({selectedCount}/{totalCount})";
        }
        
        private UnityAction<bool> ToggleListener(PushNotificationListUser user)
        {
            // The closure captures the user object, not an index, so it stays correct whichever
            // list the row was built from.
            return selected => ToggleListenerWrapper(selected, user);
        }
        
        private void ToggleListenerWrapper(bool selected, PushNotificationListUser user)
        {
            user.selected = selected;
            PlayToggleSound();
            UpdateSelectAllToggle();
        }
        
        private void PlayToggleSound()
        {
            // Plays only when more than SoundEffectInterval seconds of real time have passed since
            // the last play, so a select-all that flips many toggles at once clicks once.
            var shouldPlaySound = !(Time.realtimeSinceStartup - latestSoundPlayTime > SoundEffectInterval);
            if (shouldPlaySound)
            {
                return;
            }
            latestSoundPlayTime = Time.realtimeSinceStartup;
            AudioManager.PlaySfx("Button click");
        }
        
        private int GetSelectedUserCount()
        {
            int totalCount    = UnfilteredList.Count;
            var selectedCount = 0;
            for (int i = 0; i < totalCount; i++)
            {
                if (UnfilteredList[i].selected)
                {
                    selectedCount++;
                }
            }
            return selectedCount;
        }

        private void SelectAllUsers(bool selected)
        {
            // Select all changes every user in the full list, not only those matching the current
            // filter.
            for (int i = 0; i < FilteredList.Count; i++)
            {
                FilteredList[i].selected = selected;
            }
            
            for (int i = 0; i < UnfilteredList.Count; i++)
            {
                UnfilteredList[i].selected = selected;
            }

            // With no visible rows, or visible toggles that already hold the new state, no toggle
            // listener fires, so sound and counter are updated here; the sound interval keeps it
            // to one play.
            PlayToggleSound();
            UpdateSelectAllToggle();
        }
    }
}
