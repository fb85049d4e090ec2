/*
 * Supplies device identifiers. GetDeviceId prefers a guest-login id saved in PlayerPrefs and sets
 * FromCache when it uses it; otherwise it falls back to the native Android ID. The cross-device
 * identifier is looked up through the vendor-id plugin in the file, keychain and cloud stores, in
 * that order. A value found in a later store is copied into the stores checked before it. A
 * separate method adopts or creates an id and writes it to all three stores.
 */
using System;
using UnityEngine;
using Wellezo.Core.Platform;
using UnityNativePlugins.VendorId;

namespace net.fendenor.gaminglib.build
{
public class DeviceIdManager
{
	public const String GUEST_LOGIN_DEVICE_ID_KEY = "GuestLoginDeviceId";

	public static bool FromCache {get;set;}
    public static string GetDeviceId
    {
        get
        {
            String deviceid = PlayerPrefs.GetString(GUEST_LOGIN_DEVICE_ID_KEY);
            // This fallback path does not touch FromCache, so it keeps whatever value it had.
            if (String.IsNullOrEmpty(deviceid))               
            {
                // return native Android ID when first time app runs
				return DeviceInfo.AndroidId;
            }
            FromCache = true;
			return deviceid;
        }
    }

    public static string GetCrossDeviceIdentifier()
    {
        VendorIdFacade vendorId = VendorIdFacade.GetInstance();

        string deviceUid;
        deviceUid = vendorId.ReadFromFile();
        if (IsDeviceIdValid(deviceUid))
        {
            return deviceUid;
        }
        deviceUid = vendorId.ReadFromKeychain();
        if (IsDeviceIdValid(deviceUid))
        {
            vendorId.WriteToFile(deviceUid);
            return deviceUid;
        }
        // Example: an id found only in the cloud is copied into keychain and file, so the next
        // call stops at the file read.
        deviceUid = vendorId.ReadFromCloud();
        if (IsDeviceIdValid(deviceUid))
        {
            vendorId.WriteToKeychain(deviceUid);
            vendorId.WriteToFile(deviceUid);
            return deviceUid;
        }
        deviceUid = String.Empty;
        return deviceUid;
    }

    public static string CreateCrossDeviceIdentifierAfterIdfaStep()
    {
        VendorIdFacade vendorId = VendorIdFacade.GetInstance();

        // Adopts the keychain IDFV when it is valid, otherwise generates a new id; either way it
        // is written to file, keychain and cloud, so GetCrossDeviceIdentifier later finds it in
        // the file.
        string deviceUid= vendorId.ReadFromKeychainIdfv();
        if (IsDeviceIdValid(deviceUid))
        {
            vendorId.WriteToFile(deviceUid);
            vendorId.WriteToKeychain(deviceUid);
            vendorId.WriteToCloud(deviceUid);

            return deviceUid;
        }
        else
        {
            deviceUid = vendorId.CreateNewVendorId();

            vendorId.WriteToFile(deviceUid);
            vendorId.WriteToKeychain(deviceUid);
            vendorId.WriteToCloud(deviceUid);
            return deviceUid;
        }
    }

    public static Boolean IsDeviceIdValid(string deviceId)
    {
        // Null, empty, "-1" and "-2" are all rejected.
        return !string.IsNullOrEmpty(deviceId) && !deviceId.Equals("-1") && !deviceId.Equals("-2");
    }

    public static void SaveAndroidThirdPartyDeviceId(String deviceId)
    {
        PlayerPrefs.SetString(GUEST_LOGIN_DEVICE_ID_KEY, deviceId);
        FromCache = true;
    }

    public static bool isThisANewUser(string deviceId)
    {
        // Calls GetDeviceId, which may set FromCache as a side effect; an empty or null argument
        // never counts as a new user.
        return !String.IsNullOrEmpty(deviceId) && (!deviceId.Equals(GetDeviceId));

    }
}
}
