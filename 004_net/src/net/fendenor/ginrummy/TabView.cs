/*
 * Base for one inbox tab. It carries its TabType and button, and SetActive toggles the tab's
 * canvas before calling the subclass's OnActive or OnDeactive hook. HasData lets the controller
 * skip empty tabs when choosing a default.
 */
using DG.Tweening;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public abstract class TabView : View
	{
		public enum TabType
		{
			EXCLUSIVE_OFFER = 0,
			MESSAGE = 1,
			COLLECT_COINS = 2,
			SEND_COINS = 3,
		}

		[SerializeField]
		private TabType type;
		public TabType Type
		{
			get
			{
				return type;
			}
		}

		[SerializeField]
		private Canvas components;

		public Button  button;

		public void SetActive(bool isActive)
		{
			components.enabled = isActive;

			if (isActive)
			{
				OnActive();
			}
			else
			{
				OnDeactive();
			}
		}

		protected abstract void OnActive();
		protected abstract void OnDeactive();

		public abstract bool HasData();
	}
}
