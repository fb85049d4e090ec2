/*
 * Generic base for inbox tabs whose rows come from an EnhancedScroller. The tab is the scroller's
 * delegate and keeps its rows in a SmallList. LoadData appends rows and reloads the scroller. Each
 * time GetCellView fetches a view, it wires that recycled view's press and profile-picture
 * callbacks and initializes it. Subclasses supply the cell size and may add extra cells. Rows are
 * cleared when the tab is disabled, and cells are reset when they become inactive.
 */
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using EnhancedUI;

namespace net.fendenor.ginrummy {
    public abstract class InboxScrollTab<I, D> : TabView, IEnhancedScrollerDelegate where I : InboxBaseItem<D> where D : class {
        [SerializeField]
        protected EnhancedScroller scroller;

        [SerializeField]
        protected EnhancedScrollerCellView prefab;

        /// <summary>
        /// Holds only the rows loaded through LoadData; subclasses may show more cells than this
        /// holds.
        /// </summary>
        protected SmallList<D> data = new SmallList<D>();

        [Inject]
        public PictureUtil pictureUtil { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        public abstract float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        protected override void Awake() {
            base.Awake();

            // The tab answers the scroller's cell-count, size and view requests itself.
            scroller.Delegate = this;
        }

        protected override void OnActive() {
            scroller.gameObject.SetActive(true);
        }

        protected override void OnDeactive() {
            scroller.gameObject.SetActive(false);
        }

        protected override void OnDisable() {
            // Disabling empties the rows and scrolls back to the top, so the next LoadData starts
            // from an empty list.
            ClearData();
        }

        protected override void Start() {
            base.Start();
            scroller.cellViewVisibilityChanged = (cellView) => {
                // Resets cells that go inactive so a recycled view does not keep state from its
                // earlier row.
                if (cellView is InboxBaseItem<D> && !cellView.active) {
                    ((InboxBaseItem<D>)cellView).Reset();
                }
            };
        }

        /// <summary>
        /// Appends without clearing; callers that reload a full list must call Clear first.
        /// </summary>
        public virtual void LoadData(List<D> inboxData) {
            foreach (var inboxItem in inboxData) {
                data.Add(inboxItem);
            }
            scroller.ReloadData();
        }

        protected void ClearData() {
            if (data != null) {
                data.Clear();
                scroller.ScrollPosition = 0;
            }
        }

        public virtual void Dismiss(int index) {
            // Later rows shift down by one after the removal, and the scroller rebuilds from the
            // shorter list.
            data.RemoveAt(index);
            scroller.ReloadData();
        }

        public int GetNumberOfCells() {
            return GetNumberOfCells(scroller);
        }

        public virtual int GetNumberOfCells(EnhancedScroller scroller) {
            return data.Count;
        }

        public virtual EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            var inboxData = data[dataIndex];
            // Callbacks are set on every fetch because the scroller hands out recycled views.
            var cellView = scroller.GetCellView(prefab) as I;
            cellView.buttonPressed = OnButtonPressed;
            cellView.requestProfilePicture = this.RequestProfilePicture;
            cellView.resetProfilePicture = this.ResetProfilePicture;
            cellView.Initialize(inboxData);
            return cellView;
        }

        public virtual void OnButtonPressed(InboxBaseItem<D> item) {
            audioManager.PlaySfx("Inbox collect coins");
        }

        protected void RequestProfilePicture(long uid, RawImage image) {
            pictureUtil.RequestUserIdProfilePicture(uid, image);
        }

        protected void ResetProfilePicture(RawImage image) {
            pictureUtil.ResetProfilePicture(image);
        }

        protected I GetCellByDataIndex(int index) {
            // Searches only the tab's child cells while it is active; an index with no visible
            // cell, or an inactive tab, gives null.
            if (gameObject.activeInHierarchy) {
                I[] cellViews = GetComponentsInChildren<I>();
                for (int i = 0; i < cellViews.Length; i++) {
                    if (cellViews[i].dataIndex == index) {
                        return cellViews[i];
                    }
                }
            }

            return null;
        }

        protected I GetCellByData(D d) {
            for (int i = 0; i < data.Count; i++) {
                // D is a reference type, so == compares references; the first matching row's
                // visible cell is returned.
                if (data[i] == d) {
                    return GetCellByDataIndex(i);
                }
            }

            return null;
        }
    }
}
