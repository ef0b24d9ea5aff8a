using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RGPlugins;

/// <summary>
/// The game's side of the maker's SDK: the remote settings the park reads (ParkSceneScript.Awake
/// fills them), the analytics calls, each logged as one event, and in-app purchases.
/// </summary>
public class Plugins : MonoBehaviour
{
	public static Plugins m;
	public static int show_game_service_outside;
	// The friend's city being visited, null at home.
	public static FriendManager currentFriendManager;

	// Social features (cloud save, visits) need a device with more than 1200 MB of memory.
	public static bool IsDeviceCapableForSocial()
	{
		return SystemInfo.systemMemorySize > 1200;
	}

	public string lastIapOrderId;
	public string JaseId = "char_jase";
	public string JohnLukeId = "char_johnluke";
	public string name_mavis_level;
	public string name_drac_level;
	public string image_mavis_url;
	public string image_drac_url;
	public string screenshot_share_msg;
	public string screenshot_share_title;
	public int auto_user_data_sync_freq;
	public int manual_user_data_sync_freq;
	public int sync_duration_sec;
	public int save_unlock_level;
	public int screenshot_trigger_time;
	public int screenshot_max_zoom;
	public int friends_city_reward_amount;
	public int friends_city_reward_type;
	public int friends_city_reward_quantity;
	public float friends_city_reward_interval;
	public int enable_invite_friends;
	public int enable_offerwall_dropdown;
	public int enable_video_reward_dropdown;

	void Awake()
	{
		m = this;
	}

	public void sendRGA(string category, string data)
	{
		PluginsManager.SendAnalyticsEvent(category, data, null, null, null);
	}

	public void sendStoreRGA(string category, string data, string currencyType, string amount, string balance)
	{
		PluginsManager.SendAnalyticsEvent(category, data, currencyType, amount, balance);
	}

	public void LogMetricGPC(string eventName, string[] parameters)
	{
		PluginsManager.SendAnalyticsEvent(eventName, string.Join(";", parameters), null, null, null);
	}

	public void LogMetricGPC2(string eventName, string strings1, string strings2, string strings3, string strings4, string strings5, string strings6, string strings7, string strings8, string intVal1, string intVal2, string intVal3 = null, MainControlScript.CurrencyTypes currencyType = (MainControlScript.CurrencyTypes)0, int amount = 0, string eventCurrencyId = null)
	{
		PluginsManager.SendAnalyticsEvent(eventName, string.Join(";", strings1, strings2, strings3, strings4, strings5, strings6, strings7, strings8, intVal1, intVal2, intVal3),
			eventCurrencyId ?? ((int)currencyType).ToString(), amount.ToString(), null);
	}

	public void LogMetricOBMELIA2(string eventName, string strings1, string strings2, string strings3, string strings4, string strings5, string strings6, string strings7, string strings8, string intVal1, string intVal2, string intVal3, string strings9 = null, MainControlScript.CurrencyTypes strings10 = (MainControlScript.CurrencyTypes)0, int intVal4 = 0, string strings11 = null, int intVal5 = 0)
	{
		PluginsManager.SendAnalyticsEvent(eventName, string.Join(";", strings1, strings2, strings3, strings4, strings5, strings6, strings7, strings8, intVal1, intVal2, intVal3, strings9),
			strings11 ?? ((int)strings10).ToString(), intVal4.ToString(), intVal5.ToString());
	}

	/// <summary>
	/// Buys productId through the store; on success the store's order id is kept in lastIapOrderId
	/// and onSuccess gets the product id.
	/// </summary>
	public void purchaseIAP(string productId, Action<string, bool, bool> onSuccess, Action<string> onCanceled, Action<string> onFailed)
	{
		IAPManager.Purchase(productId, (orderId, didVerify, realPurchase) => {
			lastIapOrderId = orderId;
			onSuccess(productId, didVerify, realPurchase);
		}, onCanceled, onFailed);
	}
}
