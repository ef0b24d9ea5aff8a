/*
 * Decides whether interstitial ads may show and loads ad settings from the server's game
 * variables. Initialize must run first: it subscribes the level-up handler and fills the static
 * fields that ShowInterstitialsAd and RGMainMenuAdSDK read later, including the minimum level, the
 * Android switch and the video reward string. ShowInterstitialsAd passes a request to
 * RGAdMediationManager only when device memory, API level and player level all allow it. A
 * level-up shows its own interstitial and grants any hard or soft currency it returns, then saves.
 */
using UnityEngine;
using RGPlugins;
using RGAdWaterfall;
using RGPlugins.Utilities;

/// <summary>
/// Ads manager. This script will handle ads shown at all places
/// </summary>
public class AdsManager {

    #region Constants

    /// <summary>
    /// Placement names handed to the mediation calls; RGMainMenuAdSDK compares result.Placement
    /// against MAIN_MENU_VIDEO_REWARD, so the strings must match exactly.
    /// </summary>
    public static string GAME_LAUNCH_PLACEMENT = "game_launch";

    public static string GAME_EXIT_PLACEMENT = "game_exit";

    public static string QUEST_BUTTON_PLACEMENT = "quest_button";

    public static string BUCKS_STORE_PLACEMENT = "bucks_store";

    public static string COIN_STORE_PLACEMENT = "coin_store";

    public static string GENERAL_STORE_PLACEMENT = "general_store";

    public static string LEVEL_UP_PLACEMENT = "level_up";

    public static string MAIN_MENU_OFFERWALL = "main_menu_offerwall";

    public static string MAIN_MENU_VIDEO_REWARD = "main_menu_video_reward";

    public static string SPEED_UP_TASK = "speed_up_task";

    public static string NOT_ENOUGH_SOFT_CURRENCY = "neg_popup";

	/// <summary>
	/// Minimum player level for ads. It stays 0 until Initialize runs, so before that every level
	/// passes the check.
	/// </summary>
	public static int levelToShowAds = 0;

    /// <summary>
    /// Game variable names read in Initialize.
    /// </summary>
    public static string KEY_LEVEL_TO_SHOW_ADS = "level_to_show_upsight_ads";
    public static string KEY_ENABLE_ANDROID_OS_6 = "ads_for_android_os_level_6";
    public static string KEY_ENABLE_IOS_9 = "ads_for_ios_os_level_9";
    public static string KEY_FYBER_VIDEO_REWARD = "fyber_video_reward";

    /// <summary>
    /// Holds the same string as MAIN_MENU_VIDEO_REWARD, so a video preloaded under one placement
    /// name is shown under the other.
    /// </summary>
    public static string VIDEO_MAIN_MENU = "main_menu_video_reward";
    public static string CINEMA_FYBER_VIDEO_ENABLE = "cinema_fyber_video_enable";

    /// <summary>
    /// Main-menu video reward as "currency,amount", for example the default "softcurrency,1";
    /// RGMainMenuAdSDK splits it on the comma.
    /// </summary>
    public static string fyberVideoReward;
    
    /// <summary>
    /// These keep their defaults until Initialize overwrites them from server values.
    /// </summary>
    public static bool enableAdsForAndroidOS6 = true;
    public static bool enableAdsForIOS9 = true;
    public static bool cinemaAdsEnabled = false;

    #endregion

    #region Public functions

    /// <summary>
    /// Subscribes with +=, so each extra call adds another handler and shows one more level-up ad
    /// per level-up.
    /// </summary>
    public static void Initialize() {
        MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
        
        levelToShowAds = PluginsManager.GetVariableValue<int>(KEY_LEVEL_TO_SHOW_ADS);
        RGPluginsLogs.Log("Adsmanager: Level to show ads from Game Variable Plugin: " + levelToShowAds);
        // A missing, zero or negative value falls back to 5: a server value of 0 gives 5, and 8
        // stays 8.
        levelToShowAds = levelToShowAds <= 0 ? 5 : levelToShowAds;

        string velVal = PluginsManager.GetVariableValue<string>(KEY_ENABLE_ANDROID_OS_6);
        // Only "no", in any case, turns ads off; null, empty, "yes" or any other text leaves them
        // on.
        enableAdsForAndroidOS6 = (!string.IsNullOrEmpty(velVal) && velVal.ToLower().Equals("no")) ? false : true;
        RGPluginsLogs.Log("Adsmanager: enable ads for Android OS 6 from Game Variable Plugin: " + enableAdsForAndroidOS6);

        velVal = PluginsManager.GetVariableValue<string>(KEY_ENABLE_IOS_9);
        enableAdsForIOS9 = (!string.IsNullOrEmpty(velVal) && velVal.ToLower().Equals("no")) ? false : true;
        RGPluginsLogs.Log("Adsmanager: enable ads for iOS 9 from Game Variable Plugin: " + enableAdsForIOS9);
        
        velVal = PluginsManager.GetVariableValue(CINEMA_FYBER_VIDEO_ENABLE);
        // Works the opposite way: only "yes" turns cinema ads on, and anything else leaves them
        // off.
        cinemaAdsEnabled = (!string.IsNullOrEmpty(velVal) && velVal.ToLower().Equals("yes")) ? true : false;
		RGPluginsLogs.Log("Adsmanager: enable ads cinema hall from Game Variable Plugin: " + cinemaAdsEnabled);
        
        velVal = PluginsManager.GetVariableValue(KEY_FYBER_VIDEO_REWARD);
        fyberVideoReward = (string.IsNullOrEmpty(velVal)) ? "softcurrency,1" : velVal;
        RGPluginsLogs.Log("Adsmanager: fyberVideoReward value from Game Variable Plugin: " + fyberVideoReward);
    }
    
    /// <summary>
    /// Checks run in a fixed order: memory, then API level, then player level. When any check
    /// blocks the ad, it returns without invoking callback, so callers must not wait on it.
    /// </summary>
    public static void ShowInterstitialsAd(string placement, RGAdMediationManager.OnAdMediationProcessFinish callback)
    {
        if(!IsDeviceCapableToShowAds()) {
            Debug.Log("RG_ Device is Not Capable to Show Ads, So No ads");
            return;
        }
        
        // API level 23 or higher is held back only when enableAdsForAndroidOS6 was set to false.
        if(DeviceInfoManager.GetDeviceAPILevel() >= 23 && !enableAdsForAndroidOS6) {
            RGPluginsLogs.Log("API level is 23 so no ads, EnableAdsforAndroidOS6: " + enableAdsForAndroidOS6);
            return;
        }
        
        // The threshold level itself is allowed: with levelToShowAds at 5, level 5 sees ads and
        // level 4 does not.
        if(MainControlScript.Instance.PlayerLevel >= levelToShowAds) {
        	RGAdWaterfall.RGAdMediationManager.ShowInterstitialsAd(placement, callback);
        } else {
            RGPluginsLogs.Log("Player Level is Less so no ads, PlayerLevel: " + MainControlScript.Instance.PlayerLevel + ", AdLevel: " + levelToShowAds);
        }
    }

    #endregion

    #region Private functions

    /// <summary>
    /// Runs on each MainControlScript.OnPlayerLevelUp event once Initialize has subscribed it. It
    /// sends the new level to FyberManager as a custom parameter, then calls the mediation manager
    /// directly, so the memory and API-level checks of ShowInterstitialsAd do not apply here.
    /// </summary>
    private static void OnPlayerLevelUp() {
        if( FyberManager.Instance != null ) {
            FyberManager.Instance.RegisterCustomParameter ("user_level", MainControlScript.Instance.PlayerLevel.ToString() );
        }
        
        // The comparison is strict, unlike in ShowInterstitialsAd: with a threshold of 5, reaching
        // level 5 shows nothing and reaching level 6 shows the ad.
        if(MainControlScript.Instance != null && MainControlScript.Instance.PlayerLevel > levelToShowAds) {
            RGAdWaterfall.RGAdMediationManager.ShowInterstitialsAd( LEVEL_UP_PLACEMENT, (RGAdMediationResult result) => {
                string msg = "RGAdMediationPlugin : Success : Placement : " + result.Placement + 
                    " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString() +
                    " CurrencyName : " + result.CurrencyName + " Amount : " + result.RewardAmount;
                RGPluginsLogs.Log(msg);

                // Only a successful result grants a reward; a failure is just logged.
                if(result.IsSuccess)
                    AdRewards(result);
            });
        }
    }

    /// <summary>
    /// Grants the reward paid by a level-up ad, casting RewardAmount to int.
    /// </summary>
    private static void AdRewards(RGAdMediationResult result) {
        // A missing name or one that is not an enum member falls to the default case, as XP does,
        // and is not granted.
        MainControlScript.CurrencyTypes currencyType;
        if (!System.Enum.TryParse(result.CurrencyName, true, out currencyType))
            currencyType = (MainControlScript.CurrencyTypes)(-1);
        switch (currencyType) {
        case MainControlScript.CurrencyTypes.HardCurrency:
            MainControlScript.Instance.AdjustHardCurrency((int)result.RewardAmount);
            RGPluginsLogs.Log("RGMainMenuAdSDK : Currency :" + result.CurrencyName + " Amount : " + result.RewardAmount 
                          + "Updated in Game !!");
            break;
        case MainControlScript.CurrencyTypes.SoftCurrency:
             MainControlScript.Instance.AdjustSoftCurrency((int)result.RewardAmount);
            RGPluginsLogs.Log("RGMainMenuAdSDK : Currency :" + result.CurrencyName + " Amount : " + result.RewardAmount 
                          + "Updated in Game !!");
            break;
        default:
            RGPluginsLogs.Log("RGMainMenuAdSDK : Supersonic : Currency :" + result.CurrencyName + " Not Supported !!");
            break;
        }

        // Save runs on every branch, including the unsupported-currency default.
        MainControlScript.Save();
    }

    #endregion

    #region Public Fyber APIs

    public static void SetFyberToastNotification( bool val ) {
        FyberManager.SetFyberToastNotification(val);
    }

    #endregion

    #region Generic Funcitons

    /// <summary>
    /// Shows an Android toast; RGMainMenuAdSDK uses it to announce a main-menu video reward.
    /// </summary>
    public static void ShowNotificationPopup(string msg) {
        EtceteraAndroid.showToast(msg,false);
    }

    #endregion

    #region
    /// <summary>
    /// Test devices and debug builds always qualify. Otherwise the device needs more than 1200 MB
    /// of system memory, since SystemInfo.systemMemorySize is in megabytes, so a device with
    /// exactly 1200 is refused.
    /// </summary>
    public static bool IsDeviceCapableToShowAds() {
        if (PluginsManager.isTestDeviceOn || Debug.isDebugBuild) {
            Debug.Log("IsDeviceCapableToShowAds--->>>IsTestDeviceOn->>Returning true");
            return true;
        }

        int memorySize = 1200;
        if (SystemInfo.systemMemorySize <= memorySize) {
            Debug.Log("Memory: " +SystemInfo.systemMemorySize+ ", IsDeviceCapableToShowAds--->>>Returning false");
            return false;
        }

        Debug.Log("Memory: " +SystemInfo.systemMemorySize+ ", IsDeviceCapableToShowAds--->>>Returning  true");
        return true;
    }
    #endregion
}
