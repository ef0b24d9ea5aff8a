/*
 * Persistent MonoBehaviour behind the main-menu ad buttons; it shows offerwall and rewarded video
 * placements through RGAdMediationManager. Every show call routes its result to
 * onExtAdSuccessEvent. That handler picks the currency and amount, from
 * AdsManager.fyberVideoReward for the main-menu video and otherwise from the result, then grants
 * them, sends an analytics event, saves and preloads the next video for the same placement.
 * onPreloadVideoAdReceived stores in isVideoAdAvail whether a video is ready.
 */
using UnityEngine;

/// <summary>
/// R g mobile ad SDK.
/// Do not use OnGUI function in any SDK class, If you have any UI stuff then please create new class for those.
/// </summary>
public class RGMainMenuAdSDK : MonoBehaviour
{
    private GameObject videoRewardButton;
    /// <summary>
    /// Set only by onPreloadVideoAdReceived; it stays false until the first preload answers.
    /// </summary>
    public static bool isVideoAdAvail = false;
    #region Unity methods

    void Awake() {
        // Keeps this component across scene loads.
        DontDestroyOnLoad(this);
    }

    void Start() {
        videoRewardButton = GameObject.Find( "VideoReward Button");
        
        // The preload is skipped when no FyberManager instance exists yet; PreloadVideoAd below
        // does no such check.
        if(FyberManager.Instance != null)
            FyberManager.Instance.PreloadVideoReward (AdsManager.VIDEO_MAIN_MENU, onPreloadVideoAdReceived);
    }

    void OnEnable() {
    }

    void OnDisable() {

    }

    void OnGUI() {
        
    }

    #endregion

    #region Public methods

    #region Supersonic

    public void ShowOfferwall() {
        RGAdWaterfall.RGAdMediationManager.ShowOfferwallAd(AdsManager.MAIN_MENU_OFFERWALL, onExtAdSuccessEvent);
    }

    public void ShowVideoReward() {
        // Without internet, the main menu shows its notice and no ad or analytics event is sent.
        if (!InternetChecker.m.hasInternet) {
            MainMenu.Ref.DisplayInternetConnectionRequired();
            return;
        }
        
        // The event data is "Watch_Video", seven empty fields, XP, level, then a trailing empty
        // field.
        Plugins.m.sendRGA("Options", "Watch_Video;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");
        RGAdWaterfall.RGAdMediationManager.ShowVideoRewardAd(AdsManager.MAIN_MENU_VIDEO_REWARD, onExtAdSuccessEvent);
    }

	/// <summary>
	/// This overload skips the internet check and the analytics event.
	/// </summary>
	public void ShowVideoReward(string placement)
	{
		RGPlugins.Utilities.RGPluginsLogs.Log("Showing Video Reward, " + placement);
		RGAdWaterfall.RGAdMediationManager.ShowVideoRewardAd(placement, onExtAdSuccessEvent);
	}

	public static void PreloadVideoAd()
	{
		FyberManager.Instance.PreloadVideoReward (AdsManager.MAIN_MENU_VIDEO_REWARD, onPreloadVideoAdReceived);
	}
    #endregion

    #endregion

    #region Private methods

    #region Supersonic

    
    /// <summary>
    /// Shared by every placement shown from this class. A null or unknown currency name grants
    /// nothing; the game is saved either way.
    /// </summary>
    public static void onExtAdSuccessEvent(RGAdWaterfall.RGAdMediationResult result) {
        if (result.IsSuccess) {
            
            string currencyName = null;
            int currencyAmount = 0;
            
            try {
                
                // For the main-menu video, the server string wins over the result:
                // "softcurrency,25" gives the name "softcurrency" and the amount 25. An amount
                // that does not parse leaves 0. A string without a comma throws after the name is
                // set; the catch logs it and the amount stays 0, so nothing is granted.
                if (result.Placement == AdsManager.MAIN_MENU_VIDEO_REWARD && !string.IsNullOrEmpty(AdsManager.fyberVideoReward)) {
                    RGPlugins.Utilities.RGPluginsLogs.Log("RGMainMenuAdSDK: fyberVideoReward from RG" + AdsManager.fyberVideoReward);
                    string[] arr = AdsManager.fyberVideoReward.ToLower().Split(',');
                    currencyName = arr[0];
                    int.TryParse(arr[1], out currencyAmount);
                } else {
                    
                    // A null CurrencyName throws here; the catch logs it and leaves the name null
                    // and the amount 0.
                    currencyName = result.CurrencyName.ToLower();
                    currencyAmount = (int) result.RewardAmount;
                }
                
            } catch (System.Exception e) {
                RGPlugins.Utilities.RGPluginsLogs.LogException(e);
            }
            
            // These run for every successful result, whatever was granted, so the placement's next
            // video starts loading at once.
            FyberManager.RegisterCustomParameterForGame();
            
            FyberManager.Instance.PreloadVideoReward (result.Placement, onPreloadVideoAdReceived);
            
            RGPlugins.Utilities.RGPluginsLogs.Log("RGMainMenuAdSDK : Success : Placement : " + result.Placement + 
                                                  " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString() + 
                                                  " CurrencyName : " + currencyName + " Amount : " + currencyAmount);
            
            // Parsing ignores case, so "softcurrency" from the server matches SoftCurrency; a
            // missing or unknown name is not supported and falls to the default case.
            MainControlScript.CurrencyTypes currencyType;
            if (!System.Enum.TryParse(currencyName, true, out currencyType))
                currencyType = (MainControlScript.CurrencyTypes)(-1);
            switch (currencyType) {
            case MainControlScript.CurrencyTypes.HardCurrency:
                // A zero or negative amount grants nothing and sends no event, but Save still runs
                // below.
                if(currencyAmount > 0) {
                    MainControlScript.Instance.AdjustHardCurrency(currencyAmount);
                    
                    // The display name replaces the raw name for the log and the popup: an amount
                    // of 1 gives "Coin" and 3 gives "Coins".
                    currencyName = currencyAmount > 1 ? "Coins" : "Coin";
                    RGPlugins.Utilities.RGPluginsLogs.Log("RGMainMenuAdSDK : Currency :" + currencyName + " Amount : " + currencyAmount 
                                                          + "Updated in Game !!");

                    // The currency type's slot tags which currency the analytics event is for; the
                    // final argument is the balance after the grant.
                    Plugins.m.sendStoreRGA("Ad_Reward", "WatchVideo;;;;;;;;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + 
                        ";" + MainControlScript.Instance.PlayerLevel + ";Source", ((int)MainControlScript.CurrencyTypes.HardCurrency).ToString(), currencyAmount.ToString(), 
                        MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.HardCurrency).ToString());
                }
                
                break;
            case MainControlScript.CurrencyTypes.SoftCurrency:
                if(currencyAmount > 0) {
                    MainControlScript.Instance.AdjustSoftCurrency(currencyAmount);
                    
                    currencyName = currencyAmount > 1 ? "Bucks" : "Buck";
                    RGPlugins.Utilities.RGPluginsLogs.Log("RGMainMenuAdSDK : Currency :" + currencyName + " Amount : " + currencyAmount 
                                                          + "Updated in Game !!");

                    Plugins.m.sendStoreRGA("Ad_Reward", "WatchVideo;;;;;;;;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + 
                        ";" + MainControlScript.Instance.PlayerLevel + ";Source", ((int)MainControlScript.CurrencyTypes.SoftCurrency).ToString(), currencyAmount.ToString(), 
                        MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency).ToString());
                }
                
                break;
                
            case MainControlScript.CurrencyTypes.XP:
                if(currencyAmount > 0) {
                    MainControlScript.Instance.AdjustXP(currencyAmount);
                    
                    currencyName = "XP";
                    RGPlugins.Utilities.RGPluginsLogs.Log("RGMainMenuAdSDK : Currency :" + currencyName + " Amount : " + currencyAmount 
                                                          + "Updated in Game !!");

                    // Unlike the other cases, this event passes the name "XP" instead of the enum
                    // number and reports PlayerXP as the balance.
                    Plugins.m.sendStoreRGA("Ad_Reward", "WatchVideo;;;;;;;;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + 
                        ";" + MainControlScript.Instance.PlayerLevel + ";Source", currencyName, "" + currencyAmount, "" + 
                        MainControlScript.Instance.PlayerXP);
                }

                break;
                
            default:
                RGPlugins.Utilities.RGPluginsLogs.Log("RGMainMenuAdSDK : Supersonic : Currency :" + currencyName + " Not Supported !!");
                break;
            }
            
            
            // The popup is only for the main-menu video: 25 soft currency reads "You get 25 Bucks
            // as Reward". For an unsupported name it title-cases the raw name, so "gems" shows as
            // "Gems".
            if (result.Placement == AdsManager.MAIN_MENU_VIDEO_REWARD && currencyAmount > 0) {
                currencyName = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(currencyName);
                
                AdsManager.ShowNotificationPopup("Congratulations !!\nYou get " + currencyAmount + " " + currencyName + " as Reward");
            }
            
            MainControlScript.Save();
            
            
        } else {
            // A failed show still preloads the next video for the placement; nothing is granted or
            // saved.
            FyberManager.Instance.PreloadVideoReward (result.Placement, onPreloadVideoAdReceived);
            RGPlugins.Utilities.RGPluginsLogs.Log("RGMainMenuAdSDK : Failure : Placement : " + result.Placement + 
                                                  " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString());
        }
    }

    /// <summary>
    /// Passed as the preload callback from Start, PreloadVideoAd and both branches of
    /// onExtAdSuccessEvent.
    /// </summary>
    public static void onPreloadVideoAdReceived(bool isAvailable) {
        RGPlugins.Utilities.RGPluginsLogs.Log("Ad Avail for Menu: " + isAvailable);
        isVideoAdAvail = isAvailable;
    }


    #endregion

    #endregion
}
