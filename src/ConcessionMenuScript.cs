/*
 * A popup for one concession building. OpenMenu fills in the title, the collection timer and the
 * reward amounts, wires the speed-up and complete-now buttons, and rebuilds one drop-chance row
 * per possible reward. Update closes the menu once the timer runs out, and CloseButton destroys
 * the generated rows. EditButton switches the park into edit mode with this building selected, and
 * DeleteButton removes the building and its data, then saves. Awake must run before OpenMenu
 * because it caches the labels and hides the templates.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConcessionMenuScript : MenuScript
{
  UILabel TitleText;
  public TimerBarScript TimerBar;

  Transform uiDropChances;
  Transform uiItemTemplate;
  Transform chanceLabel;
  UIGrid gridDropChanceItems;

  List<Transform> uiItems = new List<Transform>();
  internal ConcessionData concession;

  void Awake()
  {
    // The parts are found by name under this menu; the template's parent is expected to hold the
    // UIGrid that lays out the rows.
    TitleText = transform.FindRecursive("TitleText").label();
    uiDropChances = transform.FindRecursive("DropChances");
    uiItemTemplate = transform.FindRecursive("Item Drop Template");

    uiDropChances.SetActive(false);
    uiItemTemplate.SetActive(false);

    gridDropChanceItems = uiItemTemplate.parent.GetComponent<UIGrid>();
    chanceLabel = transform.FindRecursive("Label Chance");
  }

  // Update is called once per frame
  void Update()
  {
    // The menu closes itself only while it is visible, as soon as the timer's secondsLeft reaches
    // zero.
    if (menuRoot.activeInHierarchy)
    {
      if (TimerBar.secondsLeft <= 0f)
      {
        CloseButton();
      }
    }
  }

  public void EditButton()
  {
    MainControlScript.parkSceneController.SetState(ParkSceneScript.ParkSceneStates.Edit);
    MainControlScript.parkSceneController.SelectEditObject(concession.sceneObject.gameObject);
    CloseButton();
  }

  public void OpenMenu(ConcessionData Concession)
  {
    // If any other checked menu root is active, this menu hides itself and returns without filling
    // anything, so two of these menus never show at once.
    foreach (GameObject go in MainControlScript.parkSceneController.MenuRootsToCheck)
    {
      if (go != menuRoot && go.activeInHierarchy)
      {
        menuRoot.SetActive(false);
        return;
      }
    }

    concession = Concession;

    ConcessionScript cs = concession.sceneObject.GetComponent<ConcessionScript>();

    TitleText.text = concession.data["Display Name"];

    // The frequency is read in minutes and turned into the timer's full length, e.g. 90 gives 1
    // hour 30 minutes.
    System.TimeSpan totalGenTime = GameUtil.TimeSpanFromMinutes(concession.data["Generation Frequency in Minutes"].Float());
    string totalGenText = GameUtil.FormatTimeSpan(totalGenTime);

    if (TimerBar != null && cs != null && cs.nextCollectTime != null)
    {
      TimerBar.SetupTimer(cs.nextCollectTime, totalGenTime);
    }

    // The speed-up and complete-now buttons are rewired only while collection time remains.
    if (TimerBar.secondsLeft > 0f)
    {
      ObmeliaBtn btnSpeedUp = transform.FindRecursive("ButtonSpeedUp").GetComponent<ObmeliaBtn>();
      // Plain assignment replaces the handler from any earlier opening, so handlers do not pile up
      // when the menu is reopened.
      btnSpeedUp.OnClickCallback = delegate (ObmeliaBtn bttn)
      {
        // Escape-key closing is turned off while the speed-up menu is open; the close callback
        // restores the default through a zero-delay InvokeOBMELIA.
        closeOnGetEscapeKeyUp = false;
        TimerSpeedUpMenu.Ref.OpenMenu(cs.nextCollectTime,
            delegate (float minutes)
            {
              // Moves the last collection time back by the minutes bought, e.g. 30 minutes moves
              // it 30 minutes earlier, so the next collection comes sooner.
              concession.lastCollectTime = concession.lastCollectTime.Add(GameUtil.TimeSpanFromMinutes(-minutes));

              Plugins.m.LogMetricOBMELIA2(
                  eventName: "Speed_Up", // Required field
                  strings1: concession.data["Display Name"], // Required field
                  strings2: "Building Collection", // Required field
                  strings3: TimerSpeedUpMenu.Ref.lastSpeedUpUsed["Display Name"], // Required field
                  strings4: null,
                  strings5: null,
                  strings6: null,
                  strings7: null,
                  strings8: null,
                  intVal1: MainControlScript.Instance.PlayerXP.ToString(), // Required field
                  intVal2: MainControlScript.Instance.PlayerLevel.ToString(), // Required field
                  intVal3: null
              );

            },
            delegate ()
            {
              this.InvokeOBMELIA(0f,
                  delegate ()
                  {
                    closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                  });
            }
        );
      };

      ObmeliaBtn btnCompleteNow = transform.FindRecursive("ButtonCompleteNow").GetComponent<ObmeliaBtn>();
      // The hard-currency price is shown on the button before it is clicked.
      TimerSpeedUpMenu.Ref.SetupCompleteNowButton(btnCompleteNow.transform, cs.nextCollectTime, MainControlScript.CurrencyTypes.HardCurrency);
      btnCompleteNow.OnClickCallback = delegate (ObmeliaBtn bttn)
      {
        closeOnGetEscapeKeyUp = false;
        TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(cs.nextCollectTime,
            delegate (float minutes)
            {
              concession.lastCollectTime = concession.lastCollectTime.Add(GameUtil.TimeSpanFromMinutes(-minutes));

              // The cost and currency recorded for this metric come from the speed-up menu's last
              // complete-now purchase.
              var metric_data = TimerSpeedUpMenu.Ref.GetLastCompleteNow_MetricData();
              Plugins.m.LogMetricOBMELIA2(
                  eventName: "Complete_Now", // Required field
                  strings1: concession.data["Display Name"], // Required field
                  strings2: "Collection", // Required field
                  strings3: null,
                  strings4: null,
                  strings5: null,
                  strings6: null,
                  strings7: null,
                  strings8: null,
                  intVal1: MainControlScript.Instance.PlayerXP.ToString(), // Required field
                  intVal2: MainControlScript.Instance.PlayerLevel.ToString(), // Required field
                  intVal3: null,
                  strings9: "Sink",
                  strings10: TimerSpeedUpMenu.Ref.dynamicPriceCurrencyType,
                  intVal4: TimerSpeedUpMenu.Ref.lastCompleteNowCost,
                  strings11: null,
                  intVal5: -9999
              );

            },
            delegate ()
            {
              this.InvokeOBMELIA(0f, delegate ()
              {
                closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
              });
            },
            MainControlScript.CurrencyTypes.HardCurrency
        );
      };
    }

    Transform t = transform.FindRecursive("Currency");

    t.FindRecursive("Amount").SetText((float)concession.data["Soft Currency Reward"].Int());

    t = transform.FindRecursive("XP");
    t.FindRecursive("Amount").SetText((float)concession.data["XP Reward"].Int());

    // Rows from an earlier opening are destroyed before rebuilding, so reopening does not
    // duplicate them.
    foreach (Transform item in uiItems)
    {
      Destroy(item.gameObject);
    }
    uiItems.Clear();

    // Rewards are looked up by "Group_Rewards_" plus the concession ID; with no group, the chance
    // section and its label stay hidden.
    var itemList = GenericEditor.GetGroup("Group_Rewards_" + concession.data.ID);

    if (itemList != null)
    {
      chanceLabel.SetActive(true);

      List<SerializableSortedStrings> Data = Rewards.GetAllPossibleRewardsData(itemList);

      uiDropChances.SetActive(true);
      // The template is enabled while it is being copied and disabled again after the loop.
      uiItemTemplate.SetActive(true);

      // A row for each possible reward.
      foreach (var drop in Data)
      {
        Transform newDrop = uiItemTemplate.CopyNGUI();
        newDrop.name = drop["Display Name"];
        // A row whose icon cannot be set is hidden but still kept in uiItems, so it is destroyed
        // along with the others later.
        if (!newDrop.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(drop)))
        {
          newDrop.SetActive(false);
        }
        else
        {
          string dropChance = drop["DropChance"];
          // Left-pads the chance to at least three characters, e.g. "5" becomes "  5"; longer
          // values are left unchanged.
          for (; dropChance.Length < 3; dropChance = " " + dropChance) ;

          // The comma prefix depends on uiItems.Count, which includes hidden rows, so the first
          // visible row can still start with ", ".
          newDrop.FindRecursive("Chance").SetText((uiItems.Count > 0 ? ", " : string.Empty) + dropChance + '%');
        }

        ToolHelper.SetRarityIcon(newDrop.FindRecursive("RarityCircle"), drop);
        uiItems.Add(newDrop);
      }

      uiItemTemplate.SetActive(false);

      gridDropChanceItems.repositionNow = true;
    }
    else
    {
      uiDropChances.SetActive(false);
      chanceLabel.SetActive(false);
    }

    OpenMenu();
  }

  public override void CloseButton()
  {
    base.CloseButton();

    foreach (Transform item in uiItems)
    {
      Destroy(item.gameObject);
    }
    uiItems.Clear();
  }

  public void DeleteButton()
  {
    // The scene object is destroyed and its data removed and saved before CloseButton runs, so the
    // saved state no longer holds this concession.
    LayoutScript.Ref.destroyObject(concession.sceneObject.gameObject);

    MainControlScript.Instance.concessionDatas.Remove(concession);
    MainControlScript.Save();

    CloseButton();
  }
}
