/*
 * Mediates the buy-coins view: on registration it hands itself to the view and fills the view's
 * coin, gem and double-coins slots from ProductModel. It fills them again whenever
 * QueryInventoryResultSignal fires. Coin and gem slots take products in ascending amount order,
 * with the largest product repeated when slots outnumber products. A purchase request from the
 * view becomes a DeveloperPayload dispatched on StartPurchaseProductSignal after the loading
 * widget is shown.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using net.fendenor.gaminglib;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.campaign;

namespace net.fendenor.ginrummy.billing {

	public class BuyCoinsMediator : Mediator {

		[Inject]
		public IPeakLogger logger { get; set; }

		[Inject]
		public BuyCoinsView concreteView { set { view = value; } }

		[Inject]
		public ProductModel productModel { get; set; }

		[Inject]
		public UserModel UserModel { get; set; }

		[Inject]
		public StartPurchaseProductSignal startPurchaseProductSignal { get; set; }

		[Inject]
		public LoadingWidgetController loadingWidgetController { get; set; }

		[Inject]
		public LobbyModel lobbyModel { get; set; }

		[Inject]
		public CampaignModel CampaignModel { get; set; }

		public IBuyCoinsView view { get; set; }

		public BuyCoinsMediator () {

		}

		public override void OnRegister () {
			view.Init ( this  );
			RefreshProducts ();
		}

		/// <summary>
		/// Runs both on register and on every QueryInventoryResultSignal, so slots reflect billing
		/// data attached to the model after the inventory query.
		/// </summary>
		[ListensTo (typeof (QueryInventoryResultSignal))]
		public void RefreshProducts () {
			SetCoinItems ();
			SetGemItems ();
			SetDoubleCoinsItem ();
		}

		private void SetCoinItems () {
			if ( productModel.DefaultCoinProducts == null || productModel.DefaultCoinProducts.Count <= 0 ) {
				logger.W ( "No coin products available to populate in BuyCoinsView." );
				return;
			}

			// Example: 3 sorted products and 5 view slots give finalProductCountForView 3. Slots
			// 0–2 get products 0–2, and slots 3–4 both get product 2, the one with the largest
			// amount.
			ProxyProduct[] productArray = productModel.SortedDefaultCoinProducts;
			int totalItemCount = view.BuyCoinsItemCount ();
			int productCount = productArray.Length;
			int finalProductCountForView = Mathf.Min ( productCount, totalItemCount );
			for ( int i = 0; i < finalProductCountForView; i++ ) {
				view.SetProductToBuyCoinsItem ( i, productArray[i] );
			}

			if ( finalProductCountForView < totalItemCount ) {
				// productCount is at least 1 here because of the early return on an empty
				// DefaultCoinProducts, which is the dictionary the sorted array is copied from.
				ProxyProduct lastProduct = productArray[productCount - 1];
				for ( int i = finalProductCountForView; i < totalItemCount; i++ ) {
					view.SetProductToBuyCoinsItem ( i, lastProduct );
				}
			}
		}

		private void SetGemItems () {
			if ( productModel.DefaultGemProducts == null || productModel.DefaultGemProducts.Count <= 0 ) {
				logger.W ( "No gem products available to populate in BuyCoinsView." );
				return;
			}

			ProxyProduct[] productArray = productModel.SortedDefaultGemProducts;
			int totalItemCount = view.BuyGemsItemCount ();
			int productCount = productArray.Length;
			int finalProductCountForView = Mathf.Min ( productCount, totalItemCount );
			for ( int i = 0; i < finalProductCountForView; i++ ) {
				view.SetProductToBuyGemsItem ( i, productArray[i] );
			}

			if ( finalProductCountForView < totalItemCount ) {
				// Same padding as in SetCoinItems: the empty-dictionary guard above keeps
				// productCount at least 1.
				ProxyProduct lastProduct = productArray[productCount - 1];
				for ( int i = finalProductCountForView; i < totalItemCount; i++ ) {
					view.SetProductToBuyGemsItem ( i, lastProduct );
				}
			}
		}

		private void SetDoubleCoinsItem () {
			// Only the first element is shown, and it is whichever product the dictionary
			// enumerates first. When there are no double-coins products, the view's double-coins
			// slot is left untouched.
			ProxyProduct[] doubleCoinsProducts = productModel.GetDoubleCoinsProducts;

			if ( ( doubleCoinsProducts == null ) || ( doubleCoinsProducts.Length <= 0 ) ) {
				return;
			}
			view.SetProductToDoubleCoinsItem ( doubleCoinsProducts[0] );
		}

		public void StartPurchaseForProduct ( ProxyProduct product ) {
			if ( product == null ) {
				return;
			}
			loadingWidgetController.ShowLoadingWidget ( 20, 0);
			// The payload carries the user id, the product's Identifier (the store id, or the
			// billing identifier once attached) and the current campaign name.
			// BillingLibraryHelper serializes it into the purchase.
			DeveloperPayload developerPayload = new DeveloperPayload {
				userId = this.UserModel.UserId,
				productId = product.Identifier,
				campaignName = CampaignModel.GetCurrentCampaignName ()
			};
			startPurchaseProductSignal.Dispatch ( developerPayload );
		}
	}
}
