/*
 * Runs the fusion screen, where a base unit in slot 0 of unit_Ingredients is upgraded by using up
 * the material units in the other slots. Slots are filled and emptied through AddIngredient and
 * RemoveIngredient, keyed by the shared GlobalVals.unitID_toFuse. The pick buttons move to the
 * Characters page to choose a unit there. Each time the screen is enabled, OnEnable recomputes the
 * level, HP, attack, value and XP gains and the coin cost into fields, and shows them as a
 * preview. DoFusion checks the coin cost and starts WaitOnConfirm_Fuse, which applies those same
 * stored gains to the inventory copy of the base unit, deletes the materials, saves, and moves to
 * the unit page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CustomExtensions;

public class menScript_FuseUnits : MonoBehaviour
{

    /// <summary>
    /// Set in Start so other screens can reach this component statically.
    /// </summary>
    public static menScript_FuseUnits self = null;

    /// <summary>
    /// The stat gain totals are rebuilt in OnEnable and read again by WaitOnConfirm_Fuse, so what
    /// is applied is what the preview last showed.
    /// </summary>
    public float statGain_Lvl;
    public float statGain_HP;
    public float statGain_Val;
    public float statGain_Att;
    public float statGain_XP;
    /// <summary>
    /// XP the base unit still needs to reach its next level, taken from ExpForTheNextLevel minus
    /// current Experience. It is only refreshed when slot 0 holds a unit.
    /// </summary>
    float ExpToNextLevel;
    public Text UIL_XPtoNextLvl, UIL_gainedLvl, UIL_gainedHP, UIL_gainedAtt, UIL_CoinCost;

    public Image UII_FuseButton;

    public Sprite UIS_AddBase;
    public Sprite UIS_AddIngredient;

    /// <summary>
    /// Counts filled material slots. The base in slot 0 is not counted, so fusion needs this above
    /// zero as well as a base.
    /// </summary>
    int ingredientsAdded;
    /// <summary>
    /// Index 0 is the base unit to upgrade, and every later index is a material slot. An isNull
    /// flag marks an empty slot.
    /// </summary>
    public ms_te_changeUnit[] unit_Ingredients;

    public GameObject ProfileScreen;

    public Image UIPop_LevelUp;
    public ms_vu_PopUp UIPop_LevelUpMax;

    public GameObject characterScreen;

    /// <summary>
    /// Set by OnBaseSelect and cleared by OnIngredientSelect.
    /// </summary>
    public static bool SelectingBase = false;
    /// <summary>
    /// Coins charged for the current materials, rebuilt from zero on every OnEnable and reset by
    /// ClearAll.
    /// </summary>
    int Val_FusionCost = 0;

    void Start()
    {
        self = this;
    }

    /// <summary>
    /// Opens fusion straight from a unit popup. It hides the current menu and the popup, then
    /// places the popup's unit in slot 0 as the base, because unitID_toFuse is forced to 0 first.
    /// </summary>
    public void QuickOpen(ms_vu_PopUp PopupUnit)
    {
        GlobalVals.currentMenu.SetActive(false);
        PopupUnit.gameObject.SetActive(false);
        gameObject.SetActive(true);

        GlobalVals.unitID_toFuse = 0;
        AddIngredient(PopupUnit.Unit);
    }

    // Use this for initialization
    void OnEnable()
    {
        // During the tutorial the slot buttons are left as they are, and the conversation system
        // is told the fuse menu is open.
        if (!ConversationManager.TutorialCompleted)
        {
            ConversationManager.menuFuse = true;
        }
        else
        {
            for (int i = 0; i < unit_Ingredients.Length; i++)
            {
                unit_Ingredients[i].GetComponent<Button>().enabled = true;
            }
        }

        GlobalVals.current_inventoryMode = inventoryMode.Fusing;

        UIL_gainedLvl.text = "??";
        UIL_gainedHP.text = "??";
        UIL_gainedAtt.text = "??";
        UIL_XPtoNextLvl.text = "??";

        Val_FusionCost = 0;

        // Shows the base unit's current level, XP, attack and HP before any gains are worked out.
        if ((unit_Ingredients.Length > 0) && (unit_Ingredients[0] != null) && !unit_Ingredients[0].isNull)
        {
            ExpToNextLevel = (
                unit_Ingredients[0].unit.ExpForTheNextLevel() -
                unit_Ingredients[0].unit.Experience
            );
            UIL_XPtoNextLvl.text = unit_Ingredients[0].unit.Experience.ToString();

            UIL_gainedLvl.text = unit_Ingredients[0].unit.Level.ToString();

            UIL_gainedAtt.text = unit_Ingredients[0].unit.atk_points.ToString();
            UIL_gainedHP.text = unit_Ingredients[0].unit.hit_points.ToString();
        }

        // Gains are only computed when a base and at least one material are present. Otherwise the
        // labels keep the plain base values or "??".
        if ((ingredientsAdded > 0) && !unit_Ingredients[0].isNull)
        {
            statGain_Lvl = 0;
            statGain_HP = 0;
            statGain_Val = 0;
            statGain_Att = 0;
            statGain_XP = 0;

            for (int i = 1; i < unit_Ingredients.Length; i++)
            {
                if (!unit_Ingredients[i].isNull)
                {
                    // Each material adds half its Cost to the coin price, truncated per unit.
                    // Costs of 25 and 40 give 12 + 20 = 32 coins.
                    Val_FusionCost += (int)(unit_Ingredients[i].unit.Cost * 0.5f);

                    int GainedXP = 0;
                    // A material of level L gives the sum over k = 1..L of k*k*(base + k). For
                    // example, a level 2 unit with a base of 50 gives 1*1*51 + 4*52 = 259 XP.
                    for (int k = 1; k < (unit_Ingredients[i].unit.Level + 1); k++)
                    {
                        if (!unit_Ingredients[i].isNull)
                        {
                            // The base figure comes from the catalog entry with the same unitID,
                            // so it uses the catalog attack and HP rather than the upgraded values
                            // of the owned material.
                            monsterUnit ManagerUnit = UnitManager.Instance.AllUnits.Find(delegate (monsterUnit unit)
                            {
                                return unit.unitID == unit_Ingredients[i].unit.unitID;
                            });

                            // The base figure is half of attack plus HP, truncated, so attack 40
                            // and HP 60 give 50.
                            int BaseUnitBaseStatTotal = (int)((ManagerUnit.atk_points + ManagerUnit.hit_points) * 0.5f);
                            GainedXP += (k * k * (BaseUnitBaseStatTotal + k));
                        }
                    }
                    statGain_XP += GainedXP;

                    // The base unit's value grows by an eighth of each material's Cost.
                    statGain_Val += unit_Ingredients[i].unit.Cost * 0.125f;

                    // A material of the same Type as the base passes on 10% of its attack and HP.
                    // Any other material passes on 5%.
                    if (unit_Ingredients[0].unit.Type == unit_Ingredients[i].unit.Type)
                    {
                        statGain_Att += unit_Ingredients[i].unit.atk_points * 0.1f;
                        statGain_HP += unit_Ingredients[i].unit.hit_points * 0.1f;
                    }
                    else
                    {
                        statGain_Att += unit_Ingredients[i].unit.atk_points * 0.05f;
                        statGain_HP += unit_Ingredients[i].unit.hit_points * 0.05f;
                    }
                }
            }


            float FillXP = statGain_XP;
            float XPforNextLevel = 0;
            // While we can fill a whole level with what we have, calculate how many levels we can get...
            if (FillXP >= ExpToNextLevel)
            {
                int levelOffset = 0;
                XPforNextLevel = ExpToNextLevel;
                while (FillXP >= XPforNextLevel)
                {
                    FillXP -= XPforNextLevel;
                    statGain_Lvl++;

                    // Stops once the base would reach MaxLevel, so statGain_Lvl never takes it
                    // past the cap.
                    if ((unit_Ingredients[0].unit.Level + statGain_Lvl) >= unit_Ingredients[0].unit.MaxLevel)
                    {
                        break;
                    }
                    levelOffset++;
                    // xp cost per level
                    XPforNextLevel = ((unit_Ingredients[0].unit.Level + levelOffset) * (unit_Ingredients[0].unit.Level + levelOffset) * (100 + (unit_Ingredients[0].unit.Level + levelOffset)));
                }
            }

            // At or above MaxLevel the label shows MAX in red instead of the level gain.
            if ((unit_Ingredients[0].unit.Level + statGain_Lvl) >= unit_Ingredients[0].unit.MaxLevel)
            {
                UIL_gainedLvl.color = Color.red;
                UIL_gainedLvl.text = "MAX";
            }
            else
            {
                UIL_gainedLvl.text = unit_Ingredients[0].unit.Level + "<color=#FD8848FF>+" + (int)statGain_Lvl + "</color>";
            }

            UIL_gainedHP.text = unit_Ingredients[0].unit.hit_points + "<color=#FD8848FF>+" + (int)statGain_HP + "</color>";
            // Appends the gain to the base's current Experience text that was set above, instead
            // of replacing it.
            UIL_XPtoNextLvl.text += "<color=#FD8848FF>+ " + (int)statGain_XP + "</color>";
            UIL_gainedAtt.text = (int)unit_Ingredients[0].unit.atk_points + "<color=#FD8848FF>+" + (int)statGain_Att + "</color>";

            UIL_CoinCost.text = Val_FusionCost.ToString();
        }
    }

    void OnDisable()
    {
        // Slots are kept while the player is away picking a material, and cleared on any other
        // exit from the screen.
        if (!ConversationManager.SelectingIngredient) ClearAll();
    }

    public void AddIngredient(monsterUnit unit)
    {
        // Only a material slot (index above 0) raises the count. During the tutorial, filling a
        // material slot also disables every slot button.
        if (GlobalVals.unitID_toFuse > 0)
        {
            ingredientsAdded++;

            if (!ConversationManager.TutorialCompleted)
            {
                for (int i = 0; i < unit_Ingredients.Length; i++)
                {
                    unit_Ingredients[i].GetComponent<Button>().enabled = false;
                }
            }
        }

        // A negative slot index, which is the -1 left after a previous placement, falls back to
        // the base slot.
        if (GlobalVals.unitID_toFuse < 0) GlobalVals.unitID_toFuse = 0;
        unit_Ingredients[GlobalVals.unitID_toFuse].unit = unit;
        unit_Ingredients[GlobalVals.unitID_toFuse].image.sprite = unit.GetMenuIcon();
        unit_Ingredients[GlobalVals.unitID_toFuse].isNull = false;

        // -1 marks that no slot is waiting for a unit.
        GlobalVals.unitID_toFuse = -1;
    }

    public void RemoveIngredient()
    {
        // The count drops only if the slot was filled, so removing an empty slot twice leaves it
        // unchanged.
        if (!unit_Ingredients[GlobalVals.unitID_toFuse].isNull) ingredientsAdded--;

        if (GlobalVals.unitID_toFuse == 0)
        {
            unit_Ingredients[GlobalVals.unitID_toFuse].image.sprite = UIS_AddBase;
        }
        else
        {
            unit_Ingredients[GlobalVals.unitID_toFuse].image.sprite = UIS_AddIngredient;
        }

        unit_Ingredients[GlobalVals.unitID_toFuse].isNull = true;
        // The emptied slot gets a fresh monsterUnit instead of null, so later reads of .unit do
        // not meet null.
        unit_Ingredients[GlobalVals.unitID_toFuse].unit = new monsterUnit();

        GlobalVals.unitID_toFuse = -1;
    }

    public void OnBaseSelect()
    {
        // Marks that the next unit picked on the Characters page goes to the base slot, index 0.
        SelectingBase = true;

        GlobalVals.unitID_toFuse = 0;

        menScript_switchMenu switcher = ConversationManager.Instance.gameObject.GetComponent<menScript_switchMenu>();
        switcher.menuToEnable = ms_PageController.self.UIPages.Find(delegate (ms_PageController.UIPage page)
        {
            return page.pageName == "Characters";
        }).pageObject;
        switcher.menuToDisable = gameObject;
        switcher.Switch();

        if (!ConversationManager.TutorialCompleted)
        {
            ConversationManager.SelectingBase = true;
        }
    }

    // Called on press one of our material inventory UI current images in fusion screen
    public void OnIngredientSelect(int ID)
    {
        // Materials cannot be picked until a base is set.
        if (unit_Ingredients[0].isNull) return;

        // Tells OnDisable to keep the current slots while this screen is hidden for the pick.
        ConversationManager.SelectingIngredient = true;

        SelectingBase = false;

        GlobalVals.unitID_toFuse = ID;

        menScript_switchMenu switcher = ConversationManager.Instance.gameObject.GetComponent<menScript_switchMenu>();
        switcher.menuToEnable = ms_PageController.self.UIPages.Find(delegate (ms_PageController.UIPage page)
        {
            return page.pageName == "Characters";
        }).pageObject;
        switcher.menuToDisable = gameObject;
        switcher.Switch();

    }
    // Called on press one of our material inventory UI current images in fusion screen
    public void RequestFuse(int ID)
    {
        // Opens the Characters page for slot ID without setting the selection flags used by
        // OnIngredientSelect.
        GlobalVals.unitID_toFuse = ID;

        menScript_switchMenu switcher = ConversationManager.Instance.gameObject.GetComponent<menScript_switchMenu>();
        switcher.menuToEnable = ms_PageController.self.UIPages.Find(delegate (ms_PageController.UIPage page)
        {
            return page.pageName == "Characters";
        }).pageObject;
        switcher.menuToDisable = gameObject;
        switcher.Switch();
    }

    // Start the Fusion Process with the Confirmation Popup Window
    public void DoFusion()
    {
        // Requires a base and at least one material. Otherwise the press does nothing.
        if ((ingredientsAdded > 0) && !unit_Ingredients[0].isNull)
        {
            // During the tutorial the coin check is skipped, and the coins are also not charged
            // later.
            if (GlobalVals.CoinsFound >= Val_FusionCost || !ConversationManager.TutorialCompleted)
            {
                StartCoroutine(WaitOnConfirm_Fuse());
            }
            else
            {
                ms_PageController.self.UIPages.Find(delegate (ms_PageController.UIPage page)
                {
                    return page.pageName == "NomoreCoinsPopup";
                }).pageObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Confirms the fusion, applies the stored gains, removes the materials, saves, and opens the
    /// upgraded unit's page.
    /// </summary>
    IEnumerator WaitOnConfirm_Fuse()
    {
        if (ConversationManager.TutorialCompleted)
        {
            UnitManager.Instance.MainMenu.uiPopup_Confirm.Show(DatabaseManager.GetPrefsPromp(8), "Are you sure you want to combine these monsters to upgrade " + unit_Ingredients[0].unit.Name + "?", true, true);
        }
        // Polls each frame until the confirm popup closes. In the tutorial no popup is shown and
        // the loop is skipped.
        while (UnitManager.Instance.MainMenu.uiPopup_Confirm.gameObject.activeSelf && ConversationManager.TutorialCompleted)
        {
            yield return null;
        }

        // A choice of 1 counts as accepted. The tutorial always proceeds.
        if (GlobalVals.ConfirmationChoice == 1 || !ConversationManager.TutorialCompleted)
        {
            animScript_Fuse.self.Play();
            ConversationManager.Fused = true;

            while (animScript_Fuse.animating) yield return null;

            // Find unit we are upgrading and store it
            monsterUnit processedUnit = UnitManager.inventoryUnits.Find(delegate (monsterUnit unit)
            {
                return unit.inventoryID == unit_Ingredients[0].unit.inventoryID;
            });

            // Set packed data values
            processedUnit.Level += (int)statGain_Lvl;

            // The fractional gains are truncated when added, so 4.5 attack adds 4.
            processedUnit.hit_points += (int)statGain_HP;
            processedUnit.Cost += (int)statGain_Val;
            processedUnit.atk_points += (int)statGain_Att;


            // Leftover experience carries over. While ExpForTheNextLevel returns 500 and
            // Experience is 620, it is reduced to 120.
            processedUnit.Experience += (int)statGain_XP;
            while (processedUnit.Experience >= processedUnit.ExpForTheNextLevel())
            {
                processedUnit.Experience -= (int)processedUnit.ExpForTheNextLevel();
            }

            // Prepare to delete all the processed ingredients
            List<monsterUnit> toDelete = new List<monsterUnit>();
            // Resets every slot to its placeholder sprite and collects the filled material slots
            // for deletion. The base slot is never deleted.
            for (int i = 0; i < unit_Ingredients.Length; i++)
            {
                if (i == 0)
                {
                    unit_Ingredients[i].image.sprite = UIS_AddBase;
                }
                else
                {
                    unit_Ingredients[i].image.sprite = UIS_AddIngredient;
                }

                if ((i > 0) && !unit_Ingredients[i].isNull)
                {
                    toDelete.Add(unit_Ingredients[i].unit);
                    unit_Ingredients[i].isNull = true;
                }
            }

            // Delete processed ingredients
            UnitManager.RemoveUnitFromInventory(toDelete);

            ingredientsAdded = 0;

            // The max-level popup appears only when this fusion gained levels and the unit now
            // sits exactly at MaxLevel.
            if (statGain_Lvl > 0)
            {
                if (processedUnit.Level == processedUnit.MaxLevel)
                {
                    UIPop_LevelUpMax.Portrait.sprite = unit_Ingredients[0].unit.GetMenuIcon();
                    UIPop_LevelUpMax.Name.text = unit_Ingredients[0].unit.Name;
                    UIPop_LevelUpMax.gameObject.SetActive(true);
                }
            }

            // Coins are taken only after the tutorial, matching the coin check in DoFusion.
            if (ConversationManager.TutorialCompleted)
                GlobalVals.CoinsFound -= Val_FusionCost;
            GoogleAnalyticsV4.instance.LogEvent("Coins", "Spent", "Fusion", Val_FusionCost);
            GoogleAnalyticsV4.instance.LogEvent("Units", "Fusion", processedUnit.Name, 0);
            // Stores the upgraded unit and then the user profile.
            UnitManager.Instance.UpdateUnit(processedUnit);

            DatabaseManager.self.UpdateUserProfile();

            // Must run before the page switch so the unit page opens on the base unit's
            // inventoryID.
            BackScreen();

            menScript_switchMenu switcher = ConversationManager.Instance.gameObject.GetComponent<menScript_switchMenu>();
            switcher.menuToEnable = ms_PageController.self.UIPages.Find(delegate (ms_PageController.UIPage page)
            {
                return page.pageName == "UnitName";
            }).pageObject;
            switcher.menuToDisable = gameObject;
            switcher.Switch();
            

            ClearAll();
        }
    }

    public void BackScreen()
    {
        // Points the unit page at the base unit when slot 0 holds one.
        if (unit_Ingredients[0].unit != null) UnitScreen.UNIT_ID = unit_Ingredients[0].unit.inventoryID;
    }

    /// <summary>
    /// Returns the screen to empty: "??" labels, zero cost and count, every slot empty with its
    /// placeholder sprite, and the ingredient-pick flag cleared.
    /// </summary>
    public void ClearAll()
    {
        ConversationManager.SelectingIngredient = false;

        UIL_gainedLvl.text = "??";
        UIL_gainedHP.text = "??";
        UIL_gainedAtt.text = "??";
        UIL_XPtoNextLvl.text = "??";

        Val_FusionCost = 0;

        ingredientsAdded = 0;
        for (int i = 0; i < unit_Ingredients.Length; i++)
        {
            unit_Ingredients[i].isNull = true;
            if (i == 0)
            {
                unit_Ingredients[i].image.sprite = UIS_AddBase;
            }
            else
            {
                unit_Ingredients[i].image.sprite = UIS_AddIngredient;
            }
        }
    }
}
