/*
 * Caches one FriendManager per friend ID and holds the pending collection state that FriendManager
 * writes and GiveRewards consumes. GetFriendManager reloads a manager and marks it as the visited
 * one, which sets IDToSave and QuantityToSave; Collect then updates QuantityToSave and, when a
 * cycle ends, TimeToSave. A caller sets AmountToReward and RewardType and then calls GiveRewards,
 * which grants the currency, sends an analytics event, stores the count and cooldown under keys
 * built from IDToSave, and resets the pending fields.
 */
using System;
using UnityEngine;
using RGPlugins;

public class FriendCollectionManager
{
    #region constant
    /// <summary>
    /// Pending state shared between calls; GiveRewards and SaveData reset every field here except
    /// IDToSave after each use.
    /// </summary>
    public static string IDToSave = string.Empty;
    public static string TimeToSave = string.Empty;
    public static int AmountToReward = 0;
    public static MainControlScript.CurrencyTypes RewardType = MainControlScript.CurrencyTypes.SoftCurrency;
    public static int QuantityToSave = 0;
    #endregion

    /// <summary>
    /// Created on first use and keyed by friend ID; entries are only ever added.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, FriendManager> mFriendManagers;

    /// <summary>
    /// Reuses the cached manager but always calls Init, so its count and time are reread from
    /// Client storage on every visit. A null ID makes the dictionary throw.
    /// </summary>
    public static FriendManager GetFriendManager(string inFriendID)
    {
        if (mFriendManagers == null)
        {
            mFriendManagers = new System.Collections.Generic.Dictionary<string, FriendManager>();
        }
        FriendManager tFriendManager = null;
        mFriendManagers.TryGetValue(inFriendID, out tFriendManager);
        if (tFriendManager == null)
        {
            tFriendManager = new FriendManager(inFriendID);
            mFriendManagers.Add(inFriendID, tFriendManager);
        }
        tFriendManager.Init();
        tFriendManager.SetVisiting();
        return tFriendManager;
    }

    public static void GiveRewards() {

        MainControlScript.Instance.AdjustCurrency(AmountToReward, RewardType, false);
        // SaveData must run before the reset below, because it reads AmountToReward and RewardType
        // for the analytics event.
        SaveData();

        AmountToReward = 0;
        RewardType = MainControlScript.CurrencyTypes.SoftCurrency;
    }

    private static void SaveData() {
        string tCityLabel = "FriendsCity";
        string tFriendID = string.Empty;
        // The two special IDs get fixed city labels; any other friend is labelled "FriendsCity".
        if (IDToSave == Plugins.m.name_mavis_level)
        {
            tCityLabel = "Willie";
        }
        else if (IDToSave == Plugins.m.name_drac_level)
        {
            tCityLabel = "Phil";

        }
        else
        {
            tFriendID = IDToSave;
        }
        string tEventName = "Friends_RewardCollected";
        // Semicolon-separated fields: label, ID, six empty fields, XP, level and the literal
        // "Source".
        string tEventData = tCityLabel + ";" + IDToSave + ";;;;;;;" + MainControlScript.Instance.GetCurrency (MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";Source";
        // The currency type is sent as its enum's integer value.
        string tCurrencyType = string.Empty + (int)FriendCollectionManager.RewardType;
        string tAmount = FriendCollectionManager.AmountToReward.ToString();
        string tBalance = MainControlScript.Instance.GetCurrency (FriendCollectionManager.RewardType).ToString();
        Debug.Log ("RGA : " + tEventName + " -> " + tEventData + " " + tCurrencyType + " " + tAmount + " " + tBalance);
        PluginsManager.SendAnalyticsEvent (tEventName, tEventData, tCurrencyType, tAmount, tBalance);

        // Stores the count Collect left, then clears it to 0 once it reaches
        // friends_city_reward_quantity; with a quantity of 3, a stored 3 becomes 0.
        Client.SetInt("FriendManager_" + IDToSave + "_CollectAmount", FriendCollectionManager.QuantityToSave);
        if (Client.GetInt("FriendManager_" + IDToSave + "_CollectAmount") >= Plugins.m.friends_city_reward_quantity)
        {
            Client.SetInt("FriendManager_" + IDToSave + "_CollectAmount", 0);
        }
        // The time is written only when Collect ended a cycle; otherwise the earlier stored time
        // stays.
        if (!string.IsNullOrEmpty(TimeToSave))
        {
            Client.SetString("FriendManager_" + IDToSave + "_CollectTime", FriendCollectionManager.TimeToSave);
        }

        FriendCollectionManager.QuantityToSave = 0;
        FriendCollectionManager.TimeToSave = string.Empty;
        MainControlScript.SaveNow ();
    }

    /// <summary>
    /// Hours come from TotalHours, so days roll into hours: 1 day, 2 h, 5 min and 7 s gives
    /// "26h:05m:07s". Each part is padded to two digits.
    /// </summary>
    public static string GetFormattedTime(TimeSpan inTime)
    {
        string tText = string.Empty;
        string tHours = inTime.TotalHours < 10 ? "0" + Mathf.FloorToInt((float)inTime.TotalHours) : string.Empty + Mathf.FloorToInt((float)inTime.TotalHours);
        string tMinutes = inTime.Minutes < 10 ? "0" + Mathf.FloorToInt(inTime.Minutes) : string.Empty + Mathf.FloorToInt(inTime.Minutes);
        string tSeconds = inTime.Seconds < 10 ? "0" + Mathf.FloorToInt(inTime.Seconds) : string.Empty + Mathf.FloorToInt(inTime.Seconds);
        tText = tHours + "h:" + tMinutes + "m:" + tSeconds + "s";
        return tText;
    }
}
