/*
 * Checks the player's progress as the HUD shows it: starting values from the general settings,
 * saving and restarting, XP across level thresholds, the level cap, refused overspending, the back
 * key in edit mode and the main menu's buttons. Park methods are called by name with SendMessage,
 * as the HUD buttons call them. Each new game is loaded without stepping frames, so tests run
 * Frames(5) or Restart before reading the HUD.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestPark;

// Starting, saving and reloading, XP and level up, the main menu and HUD extras, the back key:
// the park scene built by the example's builders and run through the loop.
public class CoreGameTests
{
	// The park's objects wake; the frames that follow start them.
	public CoreGameTests()
	{
		NewGame();
		Load();
	}

	[Fact]
	public void NewGameStartsWithTheSettingsValuesOnTheHud()
	{
		ViewableItem settings = ToolHelper.generalSettings;
		// Settings hold strings, so the player's values are turned into strings to compare.
		Assert.Equal(new[] { settings["Starting Level"], settings["Starting XP"], settings["Starting Soft Currency"], settings["Starting Hard Currency"] },
			new[] { Main.PlayerLevel, Main.PlayerXP, Main.PlayerSoftCurrency, Main.PlayerHardCurrency }.Select(value => value.ToString()));
		// After five frames the park is loaded and the HUD shows the same values, XP as
		// current/needed.
		Frames(5);
		Assert.True(Park.loadedPark);
		Assert.Equal(ParkSceneScript.ParkSceneStates.Normal, Park.parkState);
		Assert.Equal(Main.PlayerLevel.ToString(), Park.LevelText.text);
		Assert.Equal(Main.PlayerXP + "/" + MainControlScript.XPForNextLevel(Main.PlayerLevel), Park.XPAmount.text);
		Assert.Equal(Main.PlayerSoftCurrency.ToString(), Park.SoftCurrencyText.text);
		Assert.Equal(Main.PlayerHardCurrency.ToString(), Park.HardCurrencyText.text);
	}

	[Fact]
	public void ProgressIsTheSameAfterARestart()
	{
		Frames(5);
		Main.AdjustSoftCurrency(25);
		Main.AdjustHardCurrency(-5);
		// XP for a whole level raises the level by one before saving.
		Main.AdjustXP(MainControlScript.XPForNextLevel(Main.PlayerLevel));
		int level = Main.PlayerLevel, xp = Main.PlayerXP, soft = Main.PlayerSoftCurrency, hard = Main.PlayerHardCurrency;
		// Set a day ahead and saved, then cleared in memory, so only loading can bring it back.
		DateTime nextQuest = QuestManager.nextTimeToUpdateRecurringQuestPool = DateTime.Now.AddDays(1);
		MainControlScript.Save();
		Frames(1);
		QuestManager.nextTimeToUpdateRecurringQuestPool = DateTime.MinValue;

		Restart(frames: 5);
		Assert.Equal(new[] { level, xp, soft, hard }, new[] { Main.PlayerLevel, Main.PlayerXP, Main.PlayerSoftCurrency, Main.PlayerHardCurrency });
		Assert.Equal(nextQuest, QuestManager.nextTimeToUpdateRecurringQuestPool);
		Assert.Equal(soft.ToString(), Park.SoftCurrencyText.text);
		Assert.Equal(level.ToString(), Park.LevelText.text);
	}

	[Fact]
	public void XPPastTheThresholdsRaisesTheLevelOncePerLevel()
	{
		Frames(5);
		int levelUps = 0;
		Action listener = () => levelUps++;
		MainControlScript.OnPlayerLevelUp += listener;
		int start = Main.PlayerLevel;
		// Enough XP to reach the level after next raises two levels in one call and fires the
		// event once for each.
		Main.AdjustXP(MainControlScript.XPForNextLevel(start + 1) - Main.PlayerXP);
		MainControlScript.OnPlayerLevelUp -= listener;

		Assert.Equal(start + 2, Main.PlayerLevel);
		Assert.Equal(2, levelUps);
		Assert.Equal((start + 2).ToString(), Park.LevelText.text);
		Frames(1);
		// The level-up menu shows the first new level and queues the second.
		Assert.Equal("Level " + (start + 1), GameObject.Find("LevelUpMenu").GetComponent<LevelUpMenuScript>().levelLabel.text);
		Assert.Equal(new[] { start + 2 }, LevelUpMenuScript.queuedLevels);
	}

	[Fact]
	public void TheLevelTablesLastLevelIsTheMaximum()
	{
		Frames(5);
		// A million XP runs past the table: the level stops at the highest in Group_Levels, the
		// next threshold reads 0 and the HUD shows Max Level.
		Main.AdjustXP(1000000);
		Assert.Equal(GenericEditor.GetGroup("Group_Levels").Max(item => item["Level"].Int()), Main.PlayerLevel);
		Assert.Equal(0, MainControlScript.XPForNextLevel(Main.PlayerLevel));
		Assert.Equal("Max Level", Park.XPAmount.text);
	}

	[Fact]
	public void SpendingMoreThanTheBalanceIsRefused()
	{
		Frames(5);
		int soft = Main.PlayerSoftCurrency;
		// A spend above the balance returns false and changes nothing; spending exactly the
		// balance leaves 0, and event_currency, holding 0, refuses any spend.
		Assert.False(Main.AdjustCurrency(-(soft + 1), MainControlScript.CurrencyTypes.SoftCurrency, false));
		Assert.Equal(soft, Main.PlayerSoftCurrency);
		Assert.False(Main.CheckCurrency(soft + 1, MainControlScript.CurrencyTypes.SoftCurrency));
		Assert.True(Main.AdjustCurrency(-soft, MainControlScript.CurrencyTypes.SoftCurrency, false));
		Assert.Equal("0", Park.SoftCurrencyText.text);
		Assert.False(Main.AdjustCurrency(-1, "event_currency", false));
		Assert.Equal(0, Main.GetCurrency("event_currency"));
	}

	[Fact]
	public void BackKeyInEditModeClosesAPopupElseGoesBackToNormal()
	{
		// The guided tour of a new game holds the back key until it is done.
		Restart(true, 5);
		Park.EditButton();
		Park.SelectEditObject(GameObject.Find("deco_bench_1"));
		Park.SellButton();
		Assert.True(Park.SellMenu.isOpen);
		// The first back key closes the sell popup and stays in edit mode; the second goes back to
		// normal.
		Input.SetKeyDown("escape");
		Frames(4);
		Assert.False(Park.SellMenu.isOpen);
		Assert.Equal(ParkSceneScript.ParkSceneStates.Edit, Park.parkState);
		Input.SetKeyDown("escape");
		Frames(3);
		Assert.Equal(ParkSceneScript.ParkSceneStates.Normal, Park.parkState);
	}

	// Each HUD extra as its button sends it.
	[Fact]
	public void MainMenuButtonsOpenWhatTheyNameAndThePerfectIndicatorHidesItself()
	{
		Restart(true, 5);
		// The slider opens to local zero with the active button shown.
		Park.SendMessage("OpenMainMenuSlider");
		Frames(1);
		Assert.True(Park.MainMenuActiveButton.activeSelf);
		Assert.Equal(Vector3.zero, Park.MainMenuSlider.transform.localPosition);
		Park.SendMessage("OpenMainMenu");
		Assert.True(UnityEngine.Object.FindObjectOfType<MainMenu>().isOpen);
		Park.SendMessage("OpenUiAchievements");
		Assert.True(UnityEngine.Object.FindObjectOfType<MainMenu>().achievementsMenu.isOpen);
		Park.SendMessage("OpenAccountInfo");
		Assert.True(RG_PopUp.Ref.window.activeSelf);
		// The volume message goes to the park's object, which sets the music volume.
		Park.gameObject.SendMessage("SetMusicVol", 0.3f);
		Assert.Equal(0.3f, Park.Music.volume);

		// The indicator grows over its tween, then hides itself 3 s after the tween's end.
		Assert.Equal(Vector3.zero, Park.PerfectIndicatorTween.transform.localScale);
		Park.SendMessage("ShowPerfectIndicator");
		// Eleven frames finish the grow tween; the indicator stays full through 29 more and is
		// back to zero 12 frames after that.
		Frames(11);
		Assert.Equal(Vector3.one, Park.PerfectIndicatorTween.transform.localScale);
		Frames(29);
		Assert.Equal(Vector3.one, Park.PerfectIndicatorTween.transform.localScale);
		Frames(12);
		Assert.Equal(Vector3.zero, Park.PerfectIndicatorTween.transform.localScale);
	}
}
