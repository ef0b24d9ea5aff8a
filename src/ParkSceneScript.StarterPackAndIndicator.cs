/*
 * Grants the starter pack purchase and runs two small park scene UI effects. UnlockStarterPack
 * credits the configured hard currency, reports the sale, spawns and unlocks a character at
 * another character's home, then saves and closes the store, menu and popups. The perfect
 * indicator tween plays forward to show and in reverse to hide.
 */
using UnityEngine;
using System.Linq;
using RGPlugins;

public partial class ParkSceneScript : MonoBehaviour {

	public static void UnlockStarterPack(ViewableItem item, string id){

		string message = "Success! You've purchased\n" + item["Display Name"] + ".\n";
		int starterPackCurrency = RGPlugins.PluginsManager.GetVariableValue<int>("starter_pack_currency");
		message += string.Format("JOHN LUKE Unlocked! and Added {0} {1}", starterPackCurrency,ToolHelper.GetCurrencyName(starterPackCurrency, MainControlScript.CurrencyTypes.HardCurrency));
		MainControlScript.Instance.AdjustHardCurrency(starterPackCurrency);
		
		// Runs after the currency grant, so the balance in the last field already includes it.
		Plugins.m.sendStoreRGA("Store", item["Display Name"]+";"+id +";"+Plugins.m.lastIapOrderId+";;;;;;"+MainControlScript.Instance.PlayerXP+";"+MainControlScript.Instance.PlayerLevel+";Source",
							   "3",starterPackCurrency+"",MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.HardCurrency)+"");
		// The Jase entry must exist: its building's home pivot is the spawn point, and a null
		// result makes the next line throw.
		ddCharacter jase = m.ddCharacters.FirstOrDefault(entry => entry.data.ID == Plugins.m.JaseId);
		ddCharacter johnLuke= ddCharacter.SpawnCharacter(Plugins.m.JohnLukeId, jase.myBuilding.characterHomePivot.position,Quaternion.identity);
		CharacterUnlockMenu.UnlockCharacter(johnLuke.data);
		MainControlScript.parkSceneController.StarterPackAnimButton.SetActive(false);
		MainControlScript.parkSceneController.bTweenRepeate = false;
		MainControlScript.Save();
		RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
		Sound.Play(Sounds.Purchase);
		StoreMenuScript.Ref.CloseButton();
		
		if(MainMenu.Ref.isOpen) {
			MainMenu.Ref.CloseButton();
		}
		Popup.CloseAll("Close Button");
	}

	void ShowSuccessMsg()
	{
		string message = "Success! You've purchased the \nStarter Pack.\n";
		int starterPackCurrency = RGPlugins.PluginsManager.GetVariableValue<int>("starter_pack_currency");
		message += string.Format("JOHN LUKE Unlocked! and Added {0} {1}", starterPackCurrency,ToolHelper.GetCurrencyName(starterPackCurrency, MainControlScript.CurrencyTypes.HardCurrency));
		// The callback closes the store whatever option is chosen; the empty array adds no extra
		// options.
		MessagePopupMenu.Ref.OpenMenu("In App Purchase",message,false,null,delegate(string option)
		                              {
			StoreMenuScript.Ref.CloseButton();
		}, new string[0]);
	}

	public void ShowPerfectIndicator()
	{
		PerfectIndicatorTween.enabled = true;
		PerfectIndicatorTween.Play(true);
	}

	public void HidePerfectIndicator()
	{
		PerfectIndicatorTween.Play(false);
	}

	void OnPerfectAnimFinished()
	{
		// Invoke finds the method by its name string, so renaming HidePerfectIndicator silently
		// stops this 3-second delayed hide.
		Invoke ("HidePerfectIndicator", 3);
	} 


	void SetIconPnlEnbl()
	{
		IconPanel.SetActive (false);
	}
}
