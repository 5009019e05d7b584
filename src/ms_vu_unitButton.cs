/*
 * An inventory slot for one unit whose behaviour depends on the global inventory mode. Start
 * blocks units that cannot be picked in the current mode by disabling the Button and showing the
 * in-use or maxed overlay. SelectUnit and RemoveTeamUnit send a tap to the team editor, viewer,
 * fuse or evolve menu, or a sell confirmation. While pressed, the slot publishes its unit as the
 * page preview and clears it on release or disable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ms_vu_unitButton : Selectable
{
    public bool inUse;
    public bool Disabled;
    public GameObject UIOBJ_inUse;
    public GameObject UIOBJ_Maxed;

    public menScript_mainMenu MENUmanager;
    public menScript_EvolveUnits EvolveUnits;
    public menScript_FuseUnits FuseUnits;
    public menScript_ViewUnits ViewUnits;
    public monsterUnit unit;

    public Image image;
    public Text uiLabel_level;
    public int inventorySpot;
    public Button button;
    private CanvasRenderer buttonRenderer;

    private void Start()
    {
        this.buttonRenderer = this.GetComponent<CanvasRenderer>();

        // A Disabled slot skips every label and overlay setup.
        if (this.Disabled)
            return;

        if (this.uiLabel_level != null)
            this.uiLabel_level.text = unit.Level.ToString();

        if (this.UIOBJ_inUse != null)
        {
            UIOBJ_inUse.SetActive(false);

            if (GlobalVals.current_inventoryMode == inventoryMode.Editting || GlobalVals.current_inventoryMode == inventoryMode.Selling)
            {
                for (int i = 0; i < UnitManager.SaveData_CurrentTeam.Length; i++)
                {
                    // SaveData_CurrentTeam holds inventory IDs, with -1 for an empty slot, so a
                    // unit already on the team cannot be picked again while editing or selling.
                    if (UnitManager.SaveData_CurrentTeam[i] != -1 && this.unit.inventoryID == UnitManager.SaveData_CurrentTeam[i])
                    {
                        GetComponent<Button>().enabled = false;
                        UIOBJ_inUse.SetActive(true);
                    }
                }
            }
            else if (GlobalVals.current_inventoryMode == inventoryMode.Fusing)
            {

                for (int i = 0; i < FuseUnits.unit_Ingredients.Length; i++)
                {

                    // While ingredients are being chosen, units already added as ingredients are
                    // blocked.
                    if (this.unit.inventoryID == FuseUnits.unit_Ingredients[i].unit.inventoryID && !menScript_FuseUnits.SelectingBase)
                    {
                        GetComponent<Button>().enabled = false;
                        UIOBJ_inUse.SetActive(true);
                    }
                }

                if (!menScript_FuseUnits.SelectingBase)
                {
                    for (int i = 0; i < UnitManager.SaveData_CurrentTeam.Length; i++)
                    {
                        if (UnitManager.SaveData_CurrentTeam[i] != -1 && this.unit.inventoryID == UnitManager.SaveData_CurrentTeam[i])
                        {
							if(!ConversationManager.TutorialCompleted && this.inventorySpot == 2)	//This preserves health unit only when tutorial isn't finished
								this.UIOBJ_inUse.SetActive(false);
							else
							{
								GetComponent<Button>().enabled = false;
								UIOBJ_inUse.SetActive(true);
							}
                        }
                    }
                }
                else
                {
                    // When the fuse base is being chosen, team members stay selectable and only
                    // units at MaxLevel are blocked.
                    if (unit.Level == unit.MaxLevel)
                    {
                        GetComponent<Button>().enabled = false;
                        UIOBJ_Maxed.SetActive(true);
                    }
                }
            }
        }
    }

    public void SelectUnit()
    {
        menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);

        if (GlobalVals.current_inventoryMode == inventoryMode.Editting)
		{
            // Puts the unit into the team position chosen earlier in unitID_toChange, in both the
            // live team and the saved team IDs.
            UnitManager.units_Current[GlobalVals.unitID_toChange] = this.unit;
            UnitManager.ModifyTeam(GlobalVals.unitID_toChange, this.unit.inventoryID);

            this.ViewUnits.UnitChosen();

			ConversationManager.UnitChosen = true;
        }
        else if (GlobalVals.current_inventoryMode == inventoryMode.Viewing)
        {
            this.ViewUnits.PopUp_Unit.Unit = this.unit;
            this.ViewUnits.PopUp_Unit.gameObject.SetActive(true);
        }
        else if (GlobalVals.current_inventoryMode == inventoryMode.Fusing)
        {
            // Adding an ingredient needs a target in unitID_toFuse, but
            // ConversationManager.SelectedBase is set either way.
            if (GlobalVals.unitID_toFuse != -1)
            {
                FuseUnits.AddIngredient(this.unit);
                GlobalVals.currentMenu.SetActive(true);
            }

			ConversationManager.SelectedBase = true;
        }
        else if (GlobalVals.current_inventoryMode == inventoryMode.Evolving)
        {
            EvolveUnits.SetBase(this.unit);
            GlobalVals.currentMenu.SetActive(true);
        }
        else if (GlobalVals.current_inventoryMode == inventoryMode.Selling)
        {
			StartCoroutine(WaitOnConfirm_Sell());
        }
    }

	IEnumerator WaitOnConfirm_Sell()
	{
		MENUmanager.uiPopup_Confirm.Show(DatabaseManager.GetPrefsPromp(11), "Sell "+this.unit.Name+" for "+this.unit.Cost+" coins ?", true, true);
		
		// Polls every frame until the confirm popup closes itself, then reads the choice it
		// stored.
		while (MENUmanager.uiPopup_Confirm.gameObject.activeSelf)
			yield return null;
		
		if (GlobalVals.ConfirmationChoice == 1)	//Yes
		{
			// The coin credit uses the same Cost shown in the prompt.
			GlobalVals.CoinsFound += unit.Cost;
			UnitManager.RemoveUnitFromInventory(unit);
			GoogleAnalyticsV4.instance.LogEvent("Units", "Sold", unit.Name, unit.Cost);
		}
	}

	public void RemoveTeamUnit() 
	{
		menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);

        if (GlobalVals.current_inventoryMode == inventoryMode.Editting)
        {
            if (GlobalVals.unitID_toChange != -1)
            {
                monsterUnit emptyUnit = new monsterUnit();
                emptyUnit.inventoryID = -1;

                // Clearing a team position stores null in the live team and -1 in the saved IDs,
                // the same empty marker that Start checks.
                UnitManager.units_Current[GlobalVals.unitID_toChange] = null;
                UnitManager.ModifyTeam(GlobalVals.unitID_toChange, -1);

                this.ViewUnits.UnitChosen();
            }
        }
        else if (GlobalVals.current_inventoryMode == inventoryMode.Fusing)
        {
            if (GlobalVals.unitID_toFuse != -1)
            {
                FuseUnits.RemoveIngredient();
                GlobalVals.currentMenu.SetActive(true);
            }
        }
        else if (GlobalVals.current_inventoryMode == inventoryMode.Evolving)
        {
            EvolveUnits.RemoveBase();
            GlobalVals.currentMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Disabling the slot destroys it, so hiding the list discards its buttons; the preview is
    /// cleared first if it points at this unit.
    /// </summary>
    private void OnDisable()
    {
        if (ms_PageController.PreviewUnit == this.unit)
            ms_PageController.PreviewUnit = null;
        
        Destroy(this.gameObject);
    }

    private void Update()
    {
        // currentSelectionState comes from Selectable, so the preview lasts only while this slot
        // is held down.
        if (this.currentSelectionState == SelectionState.Pressed)
        {
            ms_PageController.PreviewUnit = this.unit;
        }
        else if (ms_PageController.PreviewUnit == this.unit)
            ms_PageController.PreviewUnit = null;
    }
}
