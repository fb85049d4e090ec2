// Stand-in for the native vendor-id plug-in (UnityNativePlugins.VendorId.VendorIdFacade): no
// device store is reached. The file, keychain and cloud stores are kept in memory for the run;
// the device's identifiers are one stable stand-in id; there is no Game Center, so a Game Center
// read answers with the failure result.
using System;
using System.Collections.Generic;

namespace UnityNativePlugins.VendorId
{
    public class VendorIdFacade
    {
        public const string StandInDeviceId = "5f2c3a8e-0b1d-4c6e-9a7f-3d2e1b0c9a88";
        public const string FailureResult = "-1";

        private static VendorIdFacade instance;

        private readonly Dictionary<string, string> stores = new Dictionary<string, string>();

        public event Action<string> OnGameCenter;

        public event Action<string> OnGameCenterLogin;

        public event Action<string> OnLog;

        public static VendorIdFacade GetInstance()
        {
            if (instance == null)
            {
                instance = new VendorIdFacade();
            }
            return instance;
        }

        public void Initialize()
        {
        }

        public bool IsResultFailure(string result)
        {
            return string.IsNullOrEmpty(result) || result == FailureResult || result == "-2";
        }

        public string ReadFromFile()
        {
            return Read("file");
        }

        public void WriteToFile(string vendorId)
        {
            Write("file", vendorId);
        }

        public string ReadFromKeychain()
        {
            return Read("keychain");
        }

        public void WriteToKeychain(string vendorId)
        {
            Write("keychain", vendorId);
        }

        public string ReadFromCloud()
        {
            return Read("cloud");
        }

        public void WriteToCloud(string vendorId)
        {
            Write("cloud", vendorId);
        }

        public string ReadFromKeychainIdfv()
        {
            return StandInDeviceId;
        }

        public string CreateNewVendorId()
        {
            return Guid.NewGuid().ToString();
        }

        public string GetAdvertisingIdentifier()
        {
            return StandInDeviceId;
        }

        public string GetUniqueDeviceIdentifier()
        {
            return StandInDeviceId;
        }

        public string GetCrossDeviceIdentifier()
        {
            string stored = ReadFromFile();
            return IsResultFailure(stored) ? StandInDeviceId : stored;
        }

        // The answer comes through OnGameCenter, as the native call's does.
        public string ReadFromGameCenter()
        {
            if (OnGameCenter != null)
            {
                OnGameCenter(FailureResult);
            }
            return FailureResult;
        }

        public bool CanDisplayGameKitLoginViewController()
        {
            return false;
        }

        public void RequestGameCenterLogin()
        {
            if (OnGameCenterLogin != null)
            {
                OnGameCenterLogin(FailureResult);
            }
        }

        private string Read(string store)
        {
            string value;
            return stores.TryGetValue(store, out value) ? value : FailureResult;
        }

        private void Write(string store, string vendorId)
        {
            stores[store] = vendorId;
            if (OnLog != null)
            {
                OnLog("Wrote " + vendorId + " to the " + store + " store.");
            }
        }
    }
}

// The project imports this namespace and takes nothing from it; this empty marker type lets it
// exist.
namespace UnityNativePlugins.VendorId.callback
{
    internal static class NamespaceMarker
    {
    }
}
