/*
 * Lays out a strip of inbox tabs and switches which one is shown. On Start it gathers every
 * TabView child, picks a tab, then resizes and places tabs 1 onward across the width left after a
 * fixed 330 units. The pick is the message tab when a message is pending, messages were requested,
 * or the user hasn't checked them yet. Otherwise it is the first tab with data in a fixed priority
 * order, else the first child. DoSelectTab is the only place that changes `current`. AutoSelectTab
 * repeats the pick unless messages were forced open.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using net.fendenor.gaminglib.audio;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy 
{
	public class TabController : View 
	{
		[SerializeField]
		private GameObject tabShadow;

		[SerializeField]
		private int intialTabIndex;

		[SerializeField]
		private float spacing;

		[SerializeField]
		private Padding padding;

		[Serializable]
		public struct Padding
		{
			public float left;
			public float right; 
		}

		[SerializeField]
		private Button backButton;

		[Inject]
		public IAudioManager audioManager { get; set; }

		[Inject]
		public InboxMessageModel inboxMessageModel { get; set; }
		
		// Use this for initialization
		protected override void Start () 
		{
			tabs = GetComponentsInChildren<TabView>();

			// Selection has to come before the layout because the width below is read from
			// `current`, which is null until a tab is selected.
			DoSelectTab(GetSelectedTab());
			
			var width1 = 330;
			var width2 = current.GetComponent<RectTransform>().rect.width - width1;
			
			// Example: the current tab is 1000 wide, so width2 is 670; with 4 tabs, spacing 10 and
			// padding 20 + 20, each tab is (670 - 40 - 40) / 3 ≈ 196.67.
			var tabWidth = (width2 - spacing * tabs.Length - (padding.left + padding.right)) / (tabs.Length - 1);
			
			// Tab 0 keeps its own size and anchors; only the tabs after it share the remaining
			// width.
			for (int i = 1; i < tabs.Length; i++)
			{
				var rt = tabs[i].button.GetComponent<RectTransform>();
				rt.sizeDelta = new Vector2(tabWidth, rt.sizeDelta.y);
				rt.anchorMax = new Vector2(0, 1);
				rt.anchorMin = new Vector2(0, 1);
				
				// With the numbers above, tab 1 sits at 330 + 20 + 10 = 360 and tab 2 at 330 + 20
				// + 20 + 196.67 ≈ 566.67.
				float pos = width1 + padding.left + i * spacing + (i - 1) * tabWidth;
				rt.anchoredPosition = new Vector2(pos, rt.anchoredPosition.y);
			}
		}

		TabView GetSelectedTab()
		{
			if (inboxMessageModel.incompleteMessage != null ||
				inboxMessageModel.shouldOpenMessages ||
			    !InboxMessageModel.DidUserCheckMessagesOnce())
			{
				// Clearing the request makes it apply once, while cancelAutoSelect keeps later
				// AutoSelectTab calls from moving off the message tab.
				inboxMessageModel.shouldOpenMessages = false;

				cancelAutoSelect = true;
				return GetTabByType(TabView.TabType.MESSAGE);
			}

			var sortOrder = new []
			{
				TabView.TabType.EXCLUSIVE_OFFER,
				TabView.TabType.MESSAGE,
				TabView.TabType.COLLECT_COINS,
				TabView.TabType.SEND_COINS,
			};

			for (int i = 0; i < sortOrder.Length; i++)
			{
				var tab = GetTabByType(sortOrder[i]);
				if (tab != null && tab.HasData())
				{
					return tab;
				}
			}
				
			// Fallback when no listed tab has data; with no TabView children this index throws.
			return tabs[0];
		}

		[CanBeNull]
		TabView GetTabByType(TabView.TabType type)
		{
			for (int i = 0; i < tabs.Length; i++)
			{
				var tab = tabs[i];

				if (tab != null && tab.Type == type)
				{
					return tab;
				}
			}

			return null;
		}

		/// <summary>
		/// Set only by the forced-message branch and never cleared, so AutoSelectTab does nothing
		/// for the rest of this component's life.
		/// </summary>
		bool cancelAutoSelect;
		TabView[] tabs;
		TabView current;
		
		protected override void OnEnable()
		{
			base.OnEnable();
			
			// On first enable `current` is still null because Start hasn't run; on later enables
			// the view goes back to the configured initial tab.
			if (current != null)
			{
				DoSelectTab(tabs[intialTabIndex]);
			}
		}
		
		public void SelectTab(TabView selected)
		{
			DoSelectTab(selected);
			audioManager.PlaySfx("Inbox tab change");
		}

		public void AutoSelectTab()
		{
			if (cancelAutoSelect)
			{
				return;
			}
			
			DoSelectTab(GetSelectedTab());
		}

		void DoSelectTab(TabView selected)
		{
			// Later siblings draw on top. This order puts the shadow under the offer tabs, the
			// selected tab above them, and the back button topmost.
			tabShadow.transform.SetAsLastSibling();
			
			foreach (var tab in tabs)
			{
				if (tab.Type == TabView.TabType.EXCLUSIVE_OFFER)
				{
					tab.transform.SetAsLastSibling();
				}
			}

			selected.transform.SetAsLastSibling();
			backButton.transform.SetAsLastSibling();

			if (current != null)
			{
				current.SetActive(false);
			}
			
			current = selected;
			current.SetActive(true);

			if (selected.Type == TabView.TabType.MESSAGE)
			{
				InboxMessageModel.UserDidCheckMessages();
			}
		}
	}
}
