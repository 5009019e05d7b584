/*
 * Runs the evolve screen. SetBase shows a chosen base monster and the icons of the monsters its
 * evolution needs, and RemoveBase puts back the placeholder sprites. DoEvolve checks the base, its
 * evolved form, the materials and the coins before it starts the Evolve coroutine. Evolve turns
 * the base into its evolved form, removes the materials, charges the coins, saves, and refreshes
 * the slots after the animation. DoEvolve does nothing until SetBase has set unit_Base.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class menScript_EvolveUnits : MonoBehaviour
{
    public Image UII_Base;
    public Image[] UII_Materials;
    public Text UIL_CoinCost;

    public Sprite UIS_AddBase;
    public Sprite UIS_AddMaterial;

    monsterUnit unit_Base;

    void OnEnable()
    {
        if (!ConversationManager.TutorialCompleted)
        {
            ConversationManager.menuEvolve = true;
        }

        GlobalVals.current_inventoryMode = inventoryMode.Evolving;

        UIL_CoinCost.text = GlobalVals.Val_EvolutionCost.ToString();
    }

    public void SetBase(monsterUnit unit)
    {
        unit_Base = unit;
        UII_Base.sprite = unit.GetMenuIcon();

        // Slots beyond the base's material count get the add-material placeholder: with 3 slots
        // and 2 materials, slots 0 and 1 show icons and slot 2 shows the placeholder.
        for (int i = 0; i < UII_Materials.Length; i++)
        {
            if (i < unit.evolutionMaterials.Length)
            {
                int materialID = unit.evolutionMaterials[i];
                // The material's icon comes from the first unit in AllUnits with that ID.
                UII_Materials[i].sprite = UnitManager.Instance.AllUnits.Find(x => x.unitID == materialID).GetMenuIcon();
            }
            else
            {
                UII_Materials[i].sprite = UIS_AddMaterial;
            }
        }
    }

    public void RemoveBase()
    {
        unit_Base = null;
        UII_Base.sprite = UIS_AddBase;

        for (int i = 0; i < UII_Materials.Length; i++)
        {
            UII_Materials[i].sprite = UIS_AddMaterial;
        }
    }

    // Evolve button of the evolve screen
    public void DoEvolve()
    {
        // With no base chosen, or when no unit has the base's evolveID, the button does nothing.
        if (unit_Base == null)
            return;

        monsterUnit evolvedUnit = UnitManager.Instance.AllUnits.Find(x => x.unitID == unit_Base.evolveID);
        if (evolvedUnit == null)
            return;

        List<monsterUnit> materials = FindMaterials();
        // Materials are checked before coins, so a player who lacks both sees only the materials
        // message.
        if (materials == null)
        {
            UnitManager.Instance.MainMenu.uiPopup_Confirm.Show(DatabaseManager.GetPrefsPromp(7), "You need all the monsters shown as materials to evolve " + unit_Base.Name + "!", false, false);
        }
        else if (GlobalVals.CoinsFound < GlobalVals.Val_EvolutionCost)
        {
            ms_PageController.self.UIPages.Find(delegate (ms_PageController.UIPage page)
            {
                return page.pageName == "NomoreCoinsPopup";
            }).pageObject.SetActive(true);
        }
        else
        {
            StartCoroutine(Evolve(evolvedUnit, materials));
        }
    }

    // The materials are other monsters of the inventory, not in the team
    List<monsterUnit> FindMaterials()
    {
        // For each required ID this picks the first inventory unit with that ID that is not the
        // base, not already picked and not in the current team. A need of [5, 5] therefore takes
        // two different units with ID 5. It returns null as soon as one ID has no match, so Evolve
        // never gets a partial list.
        List<monsterUnit> materials = new List<monsterUnit>();

        foreach (int materialID in unit_Base.evolutionMaterials)
        {
            monsterUnit material = UnitManager.inventoryUnits.Find(delegate (monsterUnit unit)
            {
                return unit.unitID == materialID
                    && unit.inventoryID != unit_Base.inventoryID
                    && !materials.Contains(unit)
                    && System.Array.IndexOf(UnitManager.SaveData_CurrentTeam, unit.inventoryID) < 0;
            });

            if (material == null)
                return null;

            materials.Add(material);
        }

        return materials;
    }

    IEnumerator Evolve(monsterUnit evolvedUnit, List<monsterUnit> materials)
    {
        ConversationManager.evolving = true;

        animScript_Evolve.self.avatar_base = unit_Base.GetGameIcon();
        animScript_Evolve.self.avatar_evolve = evolvedUnit.GetGameIcon();

        // The base becomes the evolved monster
        unit_Base.unitID = evolvedUnit.unitID;
        unit_Base.encounterLevel = evolvedUnit.encounterLevel;
        unit_Base.avatar_name = evolvedUnit.avatar_name;
        unit_Base.portrait_name = evolvedUnit.portrait_name;
        unit_Base.Name = evolvedUnit.Name;
        unit_Base.Type = evolvedUnit.Type;
        unit_Base.Race = evolvedUnit.Race;
        unit_Base.Class = evolvedUnit.Class;
        unit_Base.MaxLevel = evolvedUnit.MaxLevel;
        unit_Base.evolveID = evolvedUnit.evolveID;
        unit_Base.evolveStage = evolvedUnit.evolveStage;
        unit_Base.Skill = evolvedUnit.Skill;
        unit_Base.attackRate = evolvedUnit.attackRate;
        unit_Base.unlockChance = evolvedUnit.unlockChance;
        unit_Base.evolutionMaterials = evolvedUnit.evolutionMaterials;
        unit_Base.canBeBoss = evolvedUnit.canBeBoss;
        unit_Base.Cost = evolvedUnit.Cost;
        unit_Base.atk_points = evolvedUnit.atk_points;
        unit_Base.hit_points = evolvedUnit.hit_points;
        unit_Base.Level = evolvedUnit.Level;
        unit_Base.Experience = 0;

        unit_Base.inventoryInf.AddProperty("unitID", unit_Base.unitID);
        UnitManager.Instance.UpdateUnit(unit_Base);

        UnitManager.RemoveUnitFromInventory(materials);
        UnitManager.Instance.UpdateInventory();

        // CoinsFound cannot drop below zero here. Evolve runs without yielding until the animation
        // loop, so the coin check in DoEvolve still holds.
        GlobalVals.CoinsFound -= GlobalVals.Val_EvolutionCost;
        GoogleAnalyticsV4.instance.LogEvent("Coins", "Spent", "Evolution", GlobalVals.Val_EvolutionCost);
        GoogleAnalyticsV4.instance.LogEvent("Units", "Evolution", unit_Base.Name, 0);

        DatabaseManager.self.UpdateUserProfile();

        animScript_Evolve.self.Play();
        while (animScript_Evolve.animating) yield return null;

        // Calling SetBase again with the now evolved unit shows its new icon and the materials for
        // its next evolution.
        SetBase(unit_Base);

        ConversationManager.evolving = false;
    }
}
