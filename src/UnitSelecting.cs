/*
 * Holds the unit shown in one slot and draws its icon or the empty sprite. SelectUnit routes a tap
 * by tutorial state. It either adds a fuse ingredient, opens the unit screen during the tutorial,
 * or loads the avatar sprites of the whole inventory before opening the unit screen, or the fuse
 * page when an ingredient is being chosen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UnitSelecting : MonoBehaviour
{
    public monsterUnit unit;
    public Image unitIcon;
    public Sprite emptySprite;
    /// <summary>
    /// Dropper uses this value minus one as the team index, and Drag_N_Drop records it as the team
    /// position.
    /// </summary>
    public int idForInventory;

    public void Draw()
    {
        if (unit != null)
        {
            unitIcon.sprite = unit.GetMenuIcon();
        }
        else
        {
            unitIcon.sprite = emptySprite;
        }
    }

    public void SelectUnit()
    {
        // The unit screen's back button is pointed at the Characters page on every tap, whichever
        // branch follows.
        ms_PageController.self.unitScreen.backButton.GetComponent<menScript_switchMenu>().menuToEnable = ms_PageController.self.UIPages.Find(x => x.pageName == "Characters").pageObject;
        if (!ConversationManager.TutorialCompleted && ConversationManager.SelectingIngredient)
        {
            menScript_FuseUnits.self.AddIngredient(unit);
            this.gameObject.GetComponent<menScript_switchMenu>().menuToEnable = ms_PageController.self.menuPage_FUSE;
            this.gameObject.GetComponent<menScript_switchMenu>().Switch();
            ConversationManager.SelectingIngredient = false;
            ConversationManager.menuFuse = true;
        }
        else if (!ConversationManager.TutorialCompleted && !ConversationManager.teamManage)
        {
            UnitScreen.UNIT_ID = unit.inventoryID;
            this.gameObject.GetComponent<menScript_switchMenu>().menuToEnable = ms_PageController.self.unitNameScreen;
            this.gameObject.GetComponent<menScript_switchMenu>().Switch();
            ConversationManager.teamManage = true;
        }
        else
        {
            if (unit != null && !string.IsNullOrEmpty(unit.Name))
            {
                // Stopping first keeps repeated taps from running two loads at once.
                base.StopCoroutine("OpenUnitScreenAsync");
                base.StartCoroutine("OpenUnitScreenAsync");
            }
        }
    }

    private IEnumerator OpenUnitScreenAsync()
    {
        string[] listOfNames = new string[UnitManager.inventoryUnits.Count];
        for (int i = 0; i < listOfNames.Length; ++i)
        {
            listOfNames[i] = UnitManager.inventoryUnits[i].avatar_name;
        }

        LoadAssetBundles.Instance.CheckAssets(listOfNames);
        while (LoadAssetBundles.Instance.isSearchingSprites)
        {
            yield return null;
        }
        // The unit is read after the wait, so a slot changed meanwhile opens its newer unit.
        UnitScreen.UNIT_ID = unit.inventoryID;
        this.gameObject.GetComponent<menScript_switchMenu>().menuToEnable = ms_PageController.self.unitNameScreen;
        if (ConversationManager.SelectingIngredient)
        {
            this.gameObject.GetComponent<menScript_switchMenu>().menuToEnable = ms_PageController.self.menuPage_FUSE;
            menScript_FuseUnits.self.AddIngredient(unit);
            ConversationManager.SelectingIngredient = false;
        }
        this.gameObject.GetComponent<menScript_switchMenu>().Switch();
    }

    /// <summary>
    /// Only assigns the unit; call Draw to update the icon.
    /// </summary>
    public void ChangeUnit(monsterUnit SetedUnit)
    {
        unit = SetedUnit;
    }

    public void Reset()
    {
        unit = null;
        unitIcon.sprite = emptySprite;
    }
}
