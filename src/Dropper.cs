/*
 * Receives a dragged unit slot and updates both slots and UnitManager.units_Current. Dropping one
 * Panel_Units slot onto another that holds a unit swaps them; dropping from Grid_Units onto
 * Panel_Units puts the dragged unit in the team slot. Either way, OnDrop sets the static dropped
 * flag that Drag_N_Drop.OnEndDrag reads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Dropper : MonoBehaviour, IDropHandler
{
    /// <summary>
    /// Reset by Drag_N_Drop.OnBeginDrag and set true near the end of each OnDrop that gets past its
    /// guards.
    /// </summary>
    public static bool dropped;
    [HideInInspector] public bool IsActive = true;

    public void OnDrop(PointerEventData eventData)
    {
        if (!IsActive) return;
        // Ignored when nothing is being dragged or when the dragged slot is empty.
        if (Drag_N_Drop.itemBeingDragged == null || Drag_N_Drop.itemBeingDragged.GetComponent<UnitSelecting>().unit == null)
            return;
        Drag_N_Drop.itemBeingDragged.transform.position = Drag_N_Drop.startPostition;
        UnitSelecting _unitSelecting = this.gameObject.GetComponent<UnitSelecting>();
        monsterUnit _tempUnit = _unitSelecting.unit;
        UnitSelecting _newunitSelecting = Drag_N_Drop.itemBeingDragged.GetComponent<UnitSelecting>();
        _unitSelecting.unit = Drag_N_Drop.itemBeingDragged.GetComponent<UnitSelecting>().unit;
        _unitSelecting.Draw();
        UnitSelecting _beingdragggedunitSelecting = Drag_N_Drop.itemBeingDragged.gameObject.GetComponent<UnitSelecting>();
        // Swap case: both slots sit under Panel_Units and the target already holds a unit. Team
        // array indexes are idForInventory - 1, e.g. a slot with id 1 writes index 0.
        if (_tempUnit != null && transform.parent.name == "Panel_Units" &&
            _beingdragggedunitSelecting.transform.parent.name == "Panel_Units")
        {
            ChangeValue(false, _beingdragggedunitSelecting.unit);

            UnitManager.units_Current[_unitSelecting.idForInventory - 1] = Drag_N_Drop.itemBeingDragged.GetComponent<UnitSelecting>().unit;
            _beingdragggedunitSelecting.unit = _tempUnit;
            _beingdragggedunitSelecting.Draw();

            ChangeValue(false, _tempUnit, false);

            _unitSelecting.Reset();
            UnitManager.units_Current[_newunitSelecting.idForInventory - 1] = _tempUnit;

        }
        else if (transform.parent.name == "Panel_Units" && _beingdragggedunitSelecting.transform.parent.name == "Grid_Units")
        {
            // Grid-to-team case: the target takes the dragged unit, units_Current stores it at the
            // target's index, and the grid slot is reset.
            _unitSelecting.unit = _beingdragggedunitSelecting.unit;
            _beingdragggedunitSelecting.Draw();
            UnitManager.units_Current[_unitSelecting.idForInventory - 1] = _unitSelecting.unit;
            Drag_N_Drop.itemBeingDragged.GetComponent<UnitSelecting>().Reset();
        }
        Drag_N_Drop.itemBeingDragged.GetComponent<CanvasGroup>().blocksRaycasts = true;
        gameObject.GetComponent<Drag_N_Drop>().dragbleUnit.SetActive(false);

        // Tutorial
        if (!ConversationManager.TutorialCompleted)
            ConversationManager.UnitChosen = true;
        // ~Tutorial

        if (ConversationManager.TutorialCompleted)
            UnitManager.SetUnitData();

        // Set after both slots are updated, so OnEndDrag redraws the dragged slot instead of
        // restoring its old sprite.
        dropped = true;

        if (ConversationManager.TutorialCompleted)
            ms_PageController.self.menuPage_TeamManage.GetComponent<CharactersScreen>().RefreshScreen();
    }

    /// <summary>
    /// Optionally removes the dragged item from the parent screen's inventory, adds or removes the
    /// unit's attack bonus, and rewrites the capacity text as count/max, e.g. "12/30".
    /// </summary>
    public void ChangeValue(bool removeUnitFromInventory, monsterUnit unit, bool addAtkBonus = true)
    {
        CharactersScreen parentScreen = gameObject.GetComponentInParent<CharactersScreen>();

        if (removeUnitFromInventory)
        {
            parentScreen.RemoveFromInventory(Drag_N_Drop.itemBeingDragged);
        }

        if (addAtkBonus)
        {
            // Do operation if new unit was added (if unit's value do not exist)
            parentScreen.AddAtkBonusValueFromUnit(unit);
        }
        else
        {
            // Do operation if unit was removed (if unit's value exist)
            parentScreen.AddAtkBonusValueFromUnit(unit, false);
        }

        parentScreen.Attributes[(int)Enums.InventoryAttributes.INVENTORY_CAPACITY].valueText.text = parentScreen.inventoryUnitsCount.ToString() + "/" + UnitManager.MaxInventorySize;
    }
}
