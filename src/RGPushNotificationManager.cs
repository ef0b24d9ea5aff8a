/*
 * Grants currency carried in reward push notifications and reports whether local notifications are
 * switched on. Initialize registers OnRewardNotificationOpened, reads the server switch, then asks
 * for pending push data, so a notification that opened the app is handled as well. The developer
 * data is a JSON object whose REWARD list holds entries with item, type and qty. ReleaseReward
 * waits for the game to load, adds each supported entry through AddReward, builds a toast from the
 * results and saves.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RGPlugins;
using RGPlugins.PushNotification;
using RGPlugins.Utilities;

public class RGPushNotificationManager {
    #region Constants

    private const string KEY_CURRENCY = "currency";
    private const string KEY_AMOUNT = "amount";
    /// <summary>
    /// Game variable read in Initialize.
    /// </summary>
    private const string KEY_SERVER_SHOW_LOCAL_NOTIFICATION = "show_local_notification";

    #endregion

    #region variables

    /// <summary>
    /// Toast text shared by ReleaseReward and AddReward.
    /// </summary>
    static string userMsg = null;
    private static bool shouldShowLocalNotification = false;
    
    #endregion
    
    #region public functions
    
    public static void Initialize() {
        RGPushNotification.onRewardNotificationOpened = OnRewardNotificationOpened;
        try {
            // If this throws, the exception is logged and the flag keeps its previous value, which
            // is false at start; test devices always get true otherwise.
            bool isLocalNotiEnabled = PluginsManager.GetVariableValue<bool>(KEY_SERVER_SHOW_LOCAL_NOTIFICATION);
            RGPluginsLogs.Log("IsLocalNotiEnabled val from server: " +  isLocalNotiEnabled);
            shouldShowLocalNotification = isLocalNotiEnabled || PluginsManager.isTestDeviceOn;
        } catch (System.Exception e) {
            RGPluginsLogs.LogException(e);
        }
        
        // Runs after the callback is registered, so pending data has a handler to reach.
        RGPushNotification.GetPendingPushData();
    }
    
    #endregion
    
    #region public call backs
    
    public static void OnRewardNotificationOpened(PushNotificationData data) {
        RGPluginsLogs.Log("Reward Notification Opened Called, " + data);
        if (data != null)
            AdRewards(data);
    }
    
    #endregion

    #region public functions
    
    public static void AdRewards(PushNotificationData data){
        try {
            string jsonString = data.DataForDeveloper;
            if(string.IsNullOrEmpty(jsonString)) {
                RGPluginsLogs.Log("Developer data is null or Empty So No reward will be given to user");
                return;
            }
            // Started on PluginsManager's instance because this plain class cannot run coroutines
            // itself.
            PluginsManager._instance.StartCoroutine(ReleaseReward(jsonString));
        }catch (System.Exception e) {
            RGPluginsLogs.LogException(e);
        }
    }

    static IEnumerator ReleaseReward(string jsonString) {
        // Polls every 2 seconds until both objects exist, so a reward from a notification that
        // launched the app waits for the game to load.
        while (MainControlScript.Instance == null || ParkSceneScript.m == null)
            yield return new WaitForSeconds(2);

        RGPluginsLogs.Log("Start Adding Push Notification Reward");
        // Each reward starts its own message, which AddReward appends to.
        userMsg = "Congratulations!!\nYou have rewarded ";

        // The as-cast yields null for anything but a JSON object, which is logged below.
        Dictionary<string,object> dict = Json.Deserialize(jsonString) as Dictionary<string, object>;
        if(dict != null) {
            List<object> rewardList = Util.GetObjectFromJson(dict, "REWARD", null) as List<object>;
            if(rewardList != null) {
                foreach (object rewardDetail in rewardList) {
                    Dictionary<string,object> rewardDict = rewardDetail as Dictionary<string, object>;
                    if(rewardDict != null) {
                        string itemName = Util.GetStringFromJson(rewardDict, "item", string.Empty);
                        string itemType = Util.GetStringFromJson(rewardDict, "type", string.Empty);
                        string itemQtyString = Util.GetStringFromJson(rewardDict, "qty", string.Empty);
                        // An empty or non-numeric qty skips the item.
                        int itemQty;
                        if (!int.TryParse(itemQtyString, out itemQty))
                            continue;
                        RGPluginsLogs.Log("Json Data: Item: " + itemName + ", type: " + itemType + ", qty: " + itemQtyString);

                        // An entry without a name is granted by its type, and only when that type
                        // is xp; otherwise the name picks the currency. For example, item "" with
                        // type "XP" and qty "50" adds 50 XP, and item "softcurrency" with qty "10"
                        // adds 10 Bucks.
                        if(string.IsNullOrEmpty(itemName)) {
                            if(itemType.ToLower().Equals("xp"))
                                AddReward(itemType, itemQty);
                        } else {
                            AddReward(itemName, itemQty);
                        }
                    }
                }

                // AddReward appends ", " after each grant; removing the last comma leaves a
                // trailing space, so two grants give "...10 Bucks, 50 XP ".
                if(userMsg.Contains(",")) {
                    int index = userMsg.LastIndexOf(",");
                    userMsg = userMsg.Remove(index,1);
                }
            }

            // The opening text has no digits, so a digit appears only after a grant appended its
            // quantity; with nothing granted, the toast and Save are skipped.
            if(userMsg.Any(char.IsDigit)) {
                EtceteraAndroid.showToast(userMsg, false);
                MainControlScript.Save();
            }
        } else {
            RGPluginsLogs.LogError("Dict is null received from push notificaton payload: " + jsonString);
        }
    }

    #endregion
    
    #region private functions

    /// <summary>
    /// Names match regardless of case; an unsupported name leaves the message unchanged and returns
    /// false.
    /// </summary>
    private static bool AddReward(string currencyType, int quantity) {
        bool isSuccess = true;
        switch (currencyType.ToLower()) {
        case "hardcurrency":
            MainControlScript.Instance.AdjustHardCurrency(quantity);
            userMsg += quantity + " Coins";
            break;
        case "softcurrency":
            MainControlScript.Instance.AdjustSoftCurrency(quantity);
            userMsg += quantity + " Bucks";
            break;
        case "xp":
            MainControlScript.Instance.AdjustXP(quantity);
            userMsg += quantity + " XP";
            break;
        default:
            RGPluginsLogs.Log("Currency :" + currencyType + " by Reward Notification is Not Supported");
            isSuccess = false;
            break;
        }
        
        if(isSuccess)
        {
            RGPluginsLogs.Log("Currency :" + currencyType + " Amount : " + quantity
                +  ", Updated in Game by Reward Notification");
            userMsg += ", ";
        }

        return isSuccess;
    }
    
    #endregion
    
    #region public properties
    
    /// <summary>
    /// Logs the value on each read.
    /// </summary>
    public static bool IsLocalNotiEnabled {
        get {
            RGPluginsLogs.Log("IsLocalNotiEnabled: " + shouldShowLocalNotification);
            return shouldShowLocalNotification;
        }
    }
    #endregion
}
