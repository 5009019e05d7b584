/*
 * Handles the summon screen, which trades diamonds for a random new unit. DoSummoning checks the
 * balance and starts WaitOnConfirm_Summon, which waits for the confirm popup. If there is room in
 * the inventory, it builds a pool from the catalog by the chosen option, shuffles it, adds the
 * first unit, charges diamonds, and opens that unit's page. A full inventory leads to a popup that
 * can open the Increase Inventory page instead. While this screen is enabled, the static active
 * flag is true and the main menus are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CustomExtensions;

public class menScript_SummonUnit : MonoBehaviour
{
    /// <summary>
    /// True only while this screen is enabled.
    /// </summary>
    public static bool active;
    public static menScript_SummonUnit self;
    public GameObject anmObjSummoning;
    /// <summary>
    /// Kept in a field because the coroutine reads the cost, value and option after DoSummoning
    /// returns.
    /// </summary>
    msSummoningChoice Choice;
    public GuiFade screenFlash;

    void Start()
    {
        self = this;
    }

    public void QuickOpen()
    {
        GlobalVals.currentMenu.SetActive(false);
        gameObject.SetActive(true);
    }

    void OnEnable()
    {
        active = true;
        GoogleAnalyticsV4.instance.LogScreen("Summon Screen");
        // The menus hidden here are shown again in OnDisable.
        ms_PageController.self.HideMenus(true);
    }

    void OnDisable()
    {
        active = false;
        ms_PageController.self.ShowMenus(true);
    }

    public void DoSummoning(msSummoningChoice c)
    {
        Choice = c;

        // The balance is checked before confirmation, but diamonds are taken only after a unit is
        // added.
        if (GlobalVals.Diamonds >= Choice.Cost)
        {
            StartCoroutine(WaitOnConfirm_Summon());
        }
        else
        {
            menScript_mainMenu.self.OnInsufficientDiamonds();
        }
    }

    IEnumerator WaitOnConfirm_Summon()
    {
        menScript_mainMenu.self.uiPopup_Confirm.Show(DatabaseManager.GetPrefsPromp(9), "Are you sure you want to trade " + Choice.Cost + " diamond(s) for a " + Choice.Value + " unit?", true, true);
        // Polls each frame until the confirm popup closes.
        while (menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf)
        {
            yield return null;
        }
        // Room in the inventory is checked after the popup closes. A full inventory skips the
        // summon whatever the choice was.
        if (UnitManager.inventoryUnits.Count < UnitManager.MaxInventorySize)
        {
            if (GlobalVals.ConfirmationChoice == 1)
            {
                // A short pause after confirming, before the pool is built.
                yield return new WaitForSeconds(0.25f);

                // Define list of units to output
                List<monsterUnit> possibleUnits = new List<monsterUnit>();

                // Populate possible units list
                foreach (monsterUnit unit in UnitManager.Instance.AllUnits)
                {
                    // Option table: 0 is Special at evolve stage 1, 1 is any Powerful, 2 is Elite
                    // not at stage 1, 3 is Epic at stage 1, and 4 and 5 are Legendary and Godlike.
                    if (Choice.Option == 0 && unit.Class == Class.Special && unit.evolveStage == 1)
                    {
                        possibleUnits.Add(unit);
                    }
                    else if (Choice.Option == 1 && unit.Class == Class.Powerful)
                    {
                        possibleUnits.Add(unit);
                    }
                    else if (Choice.Option == 2 && unit.Class == Class.Elite && unit.evolveStage != 1)
                    {
                        possibleUnits.Add(unit);
                    }
                    else if (Choice.Option == 3 && unit.Class == Class.Epic && unit.evolveStage == 1)
                    {
                        possibleUnits.Add(unit);
                    }
                    else if (Choice.Option == 4 && unit.Class == Class.Legendary)
                    {
                        // A stage 1 unit always enters the pool, and a unit at any other stage
                        // enters on a roll of 0 to 19 out of 0 to 99, which is a 20% chance per
                        // draw.
                        if (unit.evolveStage == 1 || (unit.evolveStage != 1 && Random.Range(0, 100) < 20))
                        {
                            possibleUnits.Add(unit);
                        }
                    }
                    else if (Choice.Option == 5 && unit.Class == Class.Godlike)
                    {
                        if (unit.evolveStage == 1 || (unit.evolveStage != 1 && Random.Range(0, 100) < 20))
                        {
                            possibleUnits.Add(unit);
                        }
                    }
                }

                // Shuffle possible units list
                possibleUnits.Shuffle();
                // After the shuffle, the first entry is a random pick from the pool.
                monsterUnit newUnit = possibleUnits[0];

                // Give the player the first shuffled unit they can get
                newUnit = UnitManager.AddUnitToInventory(newUnit);
                // The cost is charged only after the unit has been added to the inventory.
                GlobalVals.Diamonds -= Choice.Cost;
                GoogleAnalyticsV4.instance.LogEvent("Diamonds", "Spent", "Summon", Choice.Cost);
                GoogleAnalyticsV4.instance.LogEvent("Units", "Summon", newUnit.Name, 0);
                UnitManager.SetUnitData();
                // Points the unit page at the new unit before switching to it.
                UnitScreen.UNIT_ID = newUnit.inventoryID;
                ms_PageController.self.unitScreen.GetComponent<UnitScreen>().SetUnit(newUnit);

                // Move the player to the UnitScreen
                menScript_switchMenu switcher = ms_PageController.self.gameObject.GetComponent<menScript_switchMenu>();
                switcher.menuToEnable = ms_PageController.self.UIPages.Find(delegate (ms_PageController.UIPage page)
                {
                    return page.pageName == "UnitName";
                }).pageObject;
                switcher.menuToDisable = gameObject;
                switcher.Switch();
            }
        }
        else
        {
            // Asks the player to increase inventory. Choosing option 1 opens that page.
            menScript_mainMenu.self.uiPopup_Confirm.Show(DatabaseManager.GetPrefsPromp(10), "Units Inventory is Full! Try to Increase Inventory!", true, false);
            while (menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf)
            {
                yield return null;
            }
            // Move the player to the Increase Inventory Page
            if (GlobalVals.ConfirmationChoice == 1)
            {
                menScript_switchMenu switcher = ms_PageController.self.gameObject.GetComponent<menScript_switchMenu>();
                switcher.menuToEnable = ms_PageController.self.UIPages.Find(delegate (ms_PageController.UIPage page)
                {
                    return page.pageName == "IncreaseInventory";
                }).pageObject;
                switcher.menuToDisable = gameObject;
                switcher.Switch();
            }
        }
    }
}
