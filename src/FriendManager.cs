/*
 * Tracks one friend's collection cycle: how many times the friend was collected and when
 * collecting opens again, both kept in Client storage under keys built from the friend ID. Up to
 * friends_city_reward_quantity collections are allowed per cycle; the last one resets the count
 * and starts a wait of friends_city_reward_interval minutes. Collect only hands its new values to
 * FriendCollectionManager's pending fields, and they reach storage when GiveRewards calls
 * SaveData.
 */
using System;
using System.Globalization;
using UnityEngine;

public class FriendManager
{
    string mID;
    int mTimesCollected;
    DateTime mNextCollectTime;

    /// <summary>
    /// Loads the same values as Init; GetFriendManager calls Init right after construction, so they
    /// are read twice.
    /// </summary>
    public FriendManager(string inID)
    {
        mID = inID;

        string tDateTime = Client.GetString("FriendManager_" + mID + "_CollectTime", string.Empty);

        // The time is parsed in the invariant culture, matching how Collect formats it.
        if (!string.IsNullOrEmpty(tDateTime))
        {
            // Stored in the invariant culture, so a change of the device's locale still reads it.
            mNextCollectTime = DateTime.Parse(tDateTime, CultureInfo.InvariantCulture);
        }
        else
        {
            // With no stored time, collecting is open now.
            mNextCollectTime = InternetChecker.dateTimeNow;
        }

        mTimesCollected = Client.GetInt("FriendManager_" + mID + "_CollectAmount", 0);
        // A full count whose wait has passed starts a new cycle.
        if (mTimesCollected >= Plugins.m.friends_city_reward_quantity && mNextCollectTime < InternetChecker.dateTimeNow)
        {
            mTimesCollected = 0;
        }
        Debug.LogError("Friend Manager: create");
    }

    public void Init()
    {
        string tDateTime = Client.GetString("FriendManager_" + mID + "_CollectTime", string.Empty);

        if (!string.IsNullOrEmpty(tDateTime))
        {
            mNextCollectTime = DateTime.Parse(tDateTime, CultureInfo.InvariantCulture);
        }
        else
        {
            mNextCollectTime = InternetChecker.dateTimeNow;
        }

        mTimesCollected = Client.GetInt("FriendManager_" + mID + "_CollectAmount", 0);
        if (mTimesCollected >= Plugins.m.friends_city_reward_quantity && mNextCollectTime < InternetChecker.dateTimeNow)
        {
            mTimesCollected = 0;
        }

        // Publishes the loaded count so a later SaveData writes it back.
        FriendCollectionManager.QuantityToSave = mTimesCollected;
    }

    public void SetVisiting()
    {
        FriendCollectionManager.IDToSave = mID;
    }

    /// <summary>
    /// Does not check CanCollect, so callers must. With a quantity of 3 and an interval of 60, the
    /// first two calls leave the count at 1 and 2. The third sets the next time to now plus 60
    /// minutes and the count back to 0, so CanCollect stays false until that time passes.
    /// </summary>
    public void Collect()
    {
        string tCityLabel = mID;
        string tFriendID = string.Empty;
        if (mID != Plugins.m.name_drac_level && mID != Plugins.m.name_mavis_level)
        {
            tCityLabel = "FriendCity";
            tFriendID = mID;
        }

        mTimesCollected++;
        if (mTimesCollected < Plugins.m.friends_city_reward_quantity)
        {
            FriendCollectionManager.QuantityToSave = mTimesCollected;
        }
        else
        {
            TimeSpan tWaitTime = TimeSpan.FromMinutes(Plugins.m.friends_city_reward_interval);
            mNextCollectTime = InternetChecker.dateTimeNow.Add(tWaitTime);

            // Saved in the invariant culture's format, read back by DateTime.Parse.
            FriendCollectionManager.TimeToSave = mNextCollectTime.ToString(CultureInfo.InvariantCulture);
            mTimesCollected = 0;
            FriendCollectionManager.QuantityToSave = mTimesCollected;
        }
    }

    public int AmountCollected()
    {
        return mTimesCollected;
    }

    public DateTime NextCollectTime()
    {
        return mNextCollectTime;
    }

    public bool CanCollect()
    {
        // Both conditions must hold: the count is below the quantity and the next time is strictly
        // earlier than now.
        return mTimesCollected < Plugins.m.friends_city_reward_quantity && mNextCollectTime < InternetChecker.dateTimeNow;
    }
}
