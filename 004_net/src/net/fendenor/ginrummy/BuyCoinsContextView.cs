/*
 * Builds a Strange MVCS context in Awake and assigns it to the ContextView's context field. After
 * the base MVCS bindings are mapped, its one added binding attaches a BuyCoinsMediator to each
 * BuyCoinsView.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.context.impl;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy {
	public class BuyCoinsContextView : ContextView {

		public BuyCoinsContextView () {

		}

		void Awake () {
			context = new BuyCoinsContext (this);
		}

		private class BuyCoinsContext : MVCSContext {
			public BuyCoinsContext ( MonoBehaviour context ) : base ( context ) {

			}
				
			protected override void mapBindings () {
				base.mapBindings ();

				mediationBinder.Bind <BuyCoinsView> ().To <BuyCoinsMediator> ();
			}
		}
	}
}
