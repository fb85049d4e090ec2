/*
 * Sets up the game's dependency bindings for integration tests. It keeps every binding from
 * GinRummyContext, then swaps the network, Facebook, HTTP, user input and analytics services for
 * mock versions, so tests run against scripted data instead of live services.
 */
using UnityEngine;
using net.fendenor.gaminglib;
using net.fendenor.ginrummy;
using strange.extensions.mediation.api;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using strange.extensions.context.api;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.facebook;
using net.fendenor.ginrummy.analytics;

namespace net.fendenor.ginrummy
{
	public class IntegrationTestContext : GinRummyContext 
	{
		public IntegrationTestContext (MonoBehaviour view) : 
		base (view)
		{
			
		}

		protected override void mapBindings ()
		{
			base.mapBindings ();
			Debug.Log ("IntegrationTestContext running....");
			// Each interface is unbound before it is rebound so that any binding the base made for
			// it is dropped. The mocks are singletons shared across contexts, so every context
			// gets the same mock instance.
			injectionBinder.Unbind<INetworkService> ();
			injectionBinder.Bind<INetworkService> ().To<MockNetworkService> ().ToSingleton ().CrossContext ();

			injectionBinder.Unbind<IFacebookService> ();
			injectionBinder.Bind<IFacebookService> ().To<MockFacebookService>().ToSingleton().CrossContext();

			injectionBinder.Unbind<IHttpClient> ();
			injectionBinder.Bind<IHttpClient> ().To<MockHttpClient> ().ToSingleton ().CrossContext ();

			injectionBinder.Unbind<IUserInput> ();
			injectionBinder.Bind<IUserInput>().To<MockUserInput>().ToSingleton().CrossContext();

			injectionBinder.Unbind<IAnalyticsService> ();
			injectionBinder.Bind<IAnalyticsService> ().To<MockAnalyticsService> ().ToSingleton ().CrossContext ();

		}
	}
}
