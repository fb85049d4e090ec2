/*
 * Hosts the StrangeIoC context for the meld screen. On Awake it creates a nested MVCSContext whose
 * mapBindings adds, after the base bindings, a mediation binding pairing MeldScreenView with
 * MeldScreenMediator.
 */
using net.fendenor.ginrummy.meld;
using strange.extensions.context.impl;

namespace net.fendenor.ginrummy
{
	//------------------------------------------------------------------------------
	// This creates a context container for the MVCS context
	//------------------------------------------------------------------------------
	public class MeldContextView : ContextView
	{
		public MeldContextView()
		{
		}
		private void Awake()
		{
		    context = new MeldContext(this);
		}

		private class MeldContext : MVCSContext
		{
			public MeldContext(UnityEngine.MonoBehaviour context) : base(context)
			{
			}

			protected override void mapBindings()
			{
				base.mapBindings();
			    mediationBinder.BindView<MeldScreenView>().ToMediator<MeldScreenMediator>();
			}
		}
	}
}
