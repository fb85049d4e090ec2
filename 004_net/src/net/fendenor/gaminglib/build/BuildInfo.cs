/*
 * Gathers static build, device and locale facts for the app. A static constructor loads the
 * buildConfig TextAsset from Resources and parses it into a BuildModel. That model backs Version,
 * BuildNumber and the Amazon market check. Device model, manufacturer, language code and safe-area
 * data are computed on first access and then kept in static fields. The configuration and platform
 * checks return fixed values, so Version is the plain build version and DeviceType yields only
 * Amazon or Android. IsFirstRun and IsUpdated compare this build number with one that an earlier
 * run stored in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using net.fendenor.gaminglib.build;
using UnityEngine.SceneManagement;
using UnityNativePlugins.DeviceSupport;

namespace net.fendenor.gaminglib.build
{
public class BuildInfo
{
	public static string ANDROID_DEVICE_TYPE = "1";
	public static string IPHONE_DEVICE_TYPE = "2";
	public static string IPAD_DEVICE_TYPE = "3";
	public static string AMAZON_DEVICE_TYPE = "4";
	private const string deviceTypeIpad = "iPad";
	private const string PLAYER_PREF_BUILD_NUMBER = "BUILD_NUMBER";
	private const string PREVIOUS_BUILD_NUMBER_NOT_SET = "PREVIOUS_BUILD_NUMBER_NOT_SET";
	/// <summary>
	/// Sentinel meaning PlayerPrefs has not been read yet this session; once it is replaced it is
	/// never read again, so the value from before this run's write is kept.
	/// </summary>
	private static string previousBuildNumber = PREVIOUS_BUILD_NUMBER_NOT_SET;
	private static BuildModel model;
	private static string languageCode;
	
	private static string androidDeviceId;
	private static string androidDeviceManufacturer;
	private static string androidDeviceModel;

	private static SafeAreaModel _safeAreaInformation;

    /// <summary>
    /// Runs once before any member is used; if the resource is missing, asset is null and the type
    /// initializer throws, so every later access to the class fails too.
    /// </summary>
    static BuildInfo()
    {
        TextAsset asset = Resources.Load(BuildModel.ResourceName) as TextAsset;
        string jsonData = asset.text;
        model = JsonUtility.FromJson<BuildModel>(jsonData);
    }

	public static string Version
	{
		get
		{
            // Non-production builds would append the configuration name, e.g. BuildVersion "1.4.0"
            // with DEBUG gives "1.4.0-DEBUG"; getConfiguration returns PRODUCTION, so the plain
            // version is returned.
            if (isProductionBuild())
            {
                return model.BuildVersion;
            }
            else
            {
                return string.Format("{0}-{1}", model.BuildVersion, getConfiguration().ToString());
            }
		}
	}

	public static string ProductName
	{
		get
		{
			return Application.productName;
		}
	}

	public static RuntimePlatform Platform
	{
		get
		{
			return Application.platform;
		}
	}

	public static SystemLanguage Language
	{
		get
		{
			return Application.systemLanguage;
		}
	}

	public static string DeviceUID
	{
		get
		{
            return DeviceIdManager.GetDeviceId;
		}
	}

    public static SafeAreaModel SafeAreaInformation
    {
        get
	    {
            // Built once from the native DeviceSupportFacade's left and right space portions and
            // reused for the rest of the session.
            if (_safeAreaInformation == null)
            {
                _safeAreaInformation = new SafeAreaModel(DeviceSupportFacade.GetInstance().LeftSpacePortion(), DeviceSupportFacade.GetInstance().RightSpacePortion());
            }

            return _safeAreaInformation;
        }
    }

	public static string DeviceName
	{
		get
		{
			return SystemInfo.deviceName;
		}
	}

	public static string DeviceModel
	{
		get
		{
			// Cached after the first lookup, which reads the static MODEL field of
			// android.os.Build through the Java bridge.
			if (androidDeviceModel != null)
			{
				return androidDeviceModel;
			}
		
            AndroidJavaObject jo = new AndroidJavaObject ("android.os.Build");
            androidDeviceModel = jo.GetStatic<String> ("MODEL");
			
			return androidDeviceModel;
		}
	}

	public static string DeviceManufacturer
	{
		get
		{
			// Same caching pattern as DeviceModel, reading android.os.Build.MANUFACTURER once.
			if (androidDeviceManufacturer != null)
			{
				return androidDeviceManufacturer;
			}
		
            AndroidJavaObject jo = new AndroidJavaObject ("android.os.Build");
            androidDeviceManufacturer = jo.GetStatic<String> ("MANUFACTURER");
			
			return androidDeviceManufacturer;
		}
	}

	public static string OperatingSystem
	{
		get
		{
			return SystemInfo.operatingSystem;
		}
	}

	public static string BuildNumber
	{
		get
		{
            return model.BuildNumber;
		}
	}

	public static DeviceType DeviceType
	{
		get
		{
			// isIOS returns false, so the iPad check, which matches "iPad" anywhere in
			// SystemInfo.deviceModel, is not reached.
			if (isIOS())
			{
				if (SystemInfo.deviceModel.Contains(deviceTypeIpad))
				{
					return DeviceType.Ipad;
				}
				else
				{
					return DeviceType.Iphone;
				}
			}
			
			// The market type from the build config chooses between the two Android values.
			return isAmazonMarket() ? DeviceType.Amazon : DeviceType.Android;
		}
	}

	public static string LanguageCode
	{
		get
		{
			if (languageCode == null)
			{
				// Maps the SystemLanguage enum name, e.g. French gives "fr"; an unmapped language
				// caches an empty string, which is not null, so the lookup still runs only once.
				languageCode = GetLanguageCode(Language.ToString());
			}
			return languageCode;
		}
	}

	public static string DeviceToken
	{
		get
		{
			return null;
		}
	}

	public static BuildType getConfiguration()
	{
        return BuildType.PRODUCTION;
	}

	public static bool isProductionBuild()
	{
        return BuildType.PRODUCTION.Equals(getConfiguration());
	}

	public static bool isAdhocBuild()
	{
        return BuildType.ADHOC.Equals(getConfiguration());
	}

	public static bool isDebugBuild()
	{
        return BuildType.DEBUG.Equals(getConfiguration());
	}

	public static bool isUnityEditor()
	{
		return false;
	}

	public static bool isAmazonMarket()
	{
        // Compares the config's integer MarketType with the MarketType enum's Amazon value cast to
        // int.
        return model.MarketType == (int) MarketType.Amazon;
	}

	public static bool isAndroid()
	{
		return true;
	}

	public static bool isIOS()
	{
		return false;
	}

	public static bool IsFirstRun
	{
		get
		{
			// Reading this property also writes the current build number to PlayerPrefs; on a
			// fresh install PlayerPrefs returns an empty string, so this is true for the whole
			// session.
			GetPreviousBuildNumberAndStoreThisOne();
			return string.IsNullOrEmpty(previousBuildNumber);
		}
	}

	public static bool IsUpdated
	{
		get
		{
			// Example: stored "41" and current "42" gives true, equal numbers give false, and a
			// fresh install gives false rather than true.
			if (IsFirstRun)
			{
				return false;
			}
			return !BuildNumber.Equals(previousBuildNumber);
		}
	}

    public static int GetAndroidAPI()
    {
        try
        {
            // Reads Build.VERSION.SDK_INT through the Java bridge; any exception, such as no
            // Android runtime being present, yields 0.
            using (AndroidJavaClass clazz = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                return clazz.GetStatic<int>("SDK_INT");
            }
        }
        catch
        {
            return 0;
        }
    }
	
	public static bool IsIntegrationTest()
	{
		// isUnityEditor returns false, so this returns false; inside the editor branch, a
		// TestRunner object or a -batchmode command line would count as a test run.
		if (isUnityEditor())
		{
			try
			{
				GameObject reportGo = GameObject.Find("TestRunner");
				String cmd = Environment.CommandLine;
				return reportGo != null || (cmd!=null && cmd.Contains("-batchmode"));
			}
			catch (Exception)
			{
			}
		}
		return false;
	}

	private static void GetPreviousBuildNumberAndStoreThisOne()
	{
		if (PREVIOUS_BUILD_NUMBER_NOT_SET.Equals(previousBuildNumber))
		{
			// Read only once per session and before the current number is stored below, so later
			// calls keep the earlier run's value.
			previousBuildNumber = PlayerPrefs.GetString(PLAYER_PREF_BUILD_NUMBER);
		}
		PlayerPrefs.SetString(PLAYER_PREF_BUILD_NUMBER, BuildNumber);
	}
	
    /// <summary>
    /// Builds the dictionary on every call; LanguageCode caches the result, so from there it runs
    /// once per session.
    /// </summary>
    private static string GetLanguageCode(string language)
    {
        var mapping = new Dictionary<string, string>
        {
            {"Afrikaans", "af"},
            {"Arabic", "ar"},
            {"Basque", "eu"},
            {"Belarusian", "be"},
            {"Bulgarian", "bg"},
            {"Catalan", "ca"},
            {"Chinese", "zh"},
            {"Czech", "cs"},
            {"Danish", "da"},
            {"Dutch", "nl"},
            {"English", "en"},
            {"Estonian", "et"},
            {"Faroese", "fo"},
            {"Finnish", "fi"},
            {"French", "fr"},
            {"German", "de"},
            {"Greek", "el"},
            {"Hebrew", "he"},
            {"Icelandic", "is"},
            {"Indonesian", "id"},
            {"Italian", "it"},
            {"Japanese", "ja"},
            {"Korean", "ko"},
            {"Latvian", "lv"},
            {"Lithuanian", "lt"},
            {"Norwegian", "no"},
            {"Polish", "pl"},
            {"Portuguese", "pt"},
            {"Romanian", "ro"},
            {"Russian", "ru"},
            {"SerboCroatian", "sr"},
            {"Slovak", "sk"},
            {"Slovenian", "sl"},
            {"Spanish", "es"},
            {"Swedish", "sv"},
            {"Thai", "th"},
            {"Turkish", "tr"},
            {"Ukrainian", "uk"},
            {"Vietnamese", "vi"},
            {"ChineseSimplified", "zh"},
            {"ChineseTraditional", "zh"},
            {"Hungarian", "hu"}
        };

        string code;
        // A name with no entry, such as "Unknown", returns an empty string instead of throwing.
        if (!mapping.TryGetValue(language, out code))
        {
            return string.Empty;
        }
        return code;
    }
}

public class SafeAreaModel
{
    public SafeAreaModel(float left, float right)
    {
        LeftSpacePortion = left;
        RightSpacePortion = right;
    }

    public float LeftSpacePortion { get; private set; }
    public float RightSpacePortion { get; private set; }

    /// <summary>
    /// True when either side portion is nonzero, e.g. (0, 0.05) counts as having a safe area.
    /// </summary>
    public bool HasSafeArea {
        get {
            return LeftSpacePortion != 0 || RightSpacePortion != 0;
        }
    }
}
}
