/*
 * Settings passed to InitializeBilling: target market and public key.
 */
namespace BillingUnityLibraries.helpers {
	public class BillingConfig {
		public enum Market {
			Google,
			Amazon
		};

		public Market MarketType;
		public string GooglePlayStorePublicKey = "<GOOGLE PLAY STORE PUBLIC KEY>";
	}
}
