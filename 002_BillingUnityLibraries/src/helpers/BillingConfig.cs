/*
 * Settings handed to InitializeBilling. Only the Android proxy reads them, sending the key and the
 * market name.
 */
using UnityEngine;

namespace BillingUnityLibraries.helpers
{
    public class BillingConfig
    {
        public enum Market
        {
            Google,
            Amazon
        }

        public Market MarketType;

        public string GooglePlayStorePublicKey = "<GOOGLE PLAY STORE PUBLIC KEY>";
    }
}
