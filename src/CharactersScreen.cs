/*
 * Team screen: shows five team slots and a grid of the remaining inventory units, and keeps
 * per-element totals in Attributes. On enable, Reset clears the totals, slot images and spawned
 * buttons. AddInvUnits then loads or updates the inventory, waits for sprites, matches the saved
 * team by inventoryID, makes sure slot 0 is filled, and spawns a button for each unit not on the
 * team. AddAtkBonusValueFromUnit adds or removes one unit's stats from the totals. During the
 * tutorial, only slot index 1 and the second grid button stay usable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CharactersScreen : MonoBehaviour
{
    /// <summary>
    /// One displayed stat: value is the running total and valueText is its label.
    /// </summary>
    [Serializable]
    public class AttributeBonus
    {
        public Text valueText;
        public int value;
    }

    /// <summary>
    /// Team matched from saved inventory IDs; an entry is null when its slot is empty or its ID
    /// matches no inventory unit.
    /// </summary>
    private monsterUnit[] _current_Units;
    /// <summary>
    /// Held-scroll state read by Update each frame; BeginScroll sets whether it runs, SelectTheWay
    /// sets the direction.
    /// </summary>
    private bool _isScrolling;
    private bool _isUp;

    public UnitSelecting[] currentUnitsImages;
    public AttributeBonus[] Attributes;
    public GameObject UnitButtonPrefab;
    public GameObject UnitsGrid;
    public GameObject dragbleUnit;
    public Scrollbar scrollBar;
    /// <summary>
    /// Set at the end of AddInvUnits to the whole inventory count, team members included.
    /// </summary>
    [HideInInspector]public int inventoryUnitsCount;

    private List<GameObject> _spawnedButtons = new List<GameObject>();

    void OnEnable()
    {
        Reset();
        StartCoroutine(AddInvUnits());
    }

    void Update()
    {
        if (_isScrolling)
        {
            if (_isUp)
            {
                // Moves 0.05 of the bar per frame while held, so the speed depends on frame rate;
                // Scrollbar keeps value within 0 to 1.
                scrollBar.value += 0.05f;
            }
            else
            {
                scrollBar.value -= 0.05f;
            }
        }
    }

    public void RefreshScreen()
    {
        // Stops a running AddInvUnits before OnEnable starts another, so two passes cannot spawn
        // duplicate grid buttons.
        StopAllCoroutines();
        OnEnable();
    }

    /// <summary>
    /// Adds or subtracts the unit's attack on one element total and its HP on index 0, then
    /// rewrites every label. Mapping: fire 1, water 2, light 3, darkness 4, earth 5; heart and all
    /// change only HP. Example: a water unit with atk_points 12.7 and hit_points 300 adds 12 (the
    /// cast truncates) to Attributes[2] and 300 to Attributes[0].
    /// </summary>
    public void AddAtkBonusValueFromUnit(monsterUnit Unit, bool isAdding = true)
    {
        int addValue = (int)Unit.atk_points;
        int hpValue = Unit.hit_points;

        if (!isAdding)
        {
            switch (Unit.Type)
            {
                case gemType.water:
                    Attributes[2].value -= addValue;
                    break;
                case gemType.earth:
                    Attributes[5].value -= addValue;
                    break;
                case gemType.darkness:
                    Attributes[4].value -= addValue;
                    break;
                case gemType.fire:
                    Attributes[1].value -= addValue;
                    break;
                case gemType.light:
                    Attributes[3].value -= addValue;
                    break;
                case gemType.heart:
                    break;
                case gemType.all:
                    break;
                default:
                    break;
            }
            Attributes[0].value -= hpValue;
        }
        else
        {
            switch (Unit.Type)
            {
                case gemType.water:
                    Attributes[2].value += addValue;
                    break;
                case gemType.earth:
                    Attributes[5].value += addValue;
                    break;
                case gemType.darkness:
                    Attributes[4].value += addValue;
                    break;
                case gemType.fire:
                    Attributes[1].value += addValue;
                    break;
                case gemType.light:
                    Attributes[3].value += addValue;
                    break;
                case gemType.heart:
                    break;
                case gemType.all:
                    break;
                default:
                    break;
            }
            Attributes[0].value += hpValue;
        }

        // Every label is refreshed, not only the changed ones.
        foreach (var item in Attributes)
        {
            item.valueText.text = item.value.ToString();
        }
    }

    public IEnumerator AddInvUnits()
    {
        if (ConversationManager.TutorialCompleted)
        {
            // Outside the tutorial, the inventory is loaded and the coroutine proceeds only once
            // it holds at least one unit.
            UnitManager.Instance.LoadInventory(2);
            while (UnitManager.inventoryUnits.Count == 0)
            {
                yield return null;
            }
            // Avatar and portrait names of every unit are requested in one batch, and the build
            // waits until the search ends.
            List<string> listOfNames = new List<string>();
            for (int i = 0; i < UnitManager.inventoryUnits.Count; i++)
            {
                listOfNames.Add(UnitManager.inventoryUnits[i].avatar_name);
                listOfNames.Add(UnitManager.inventoryUnits[i].portrait_name);
            }
            LoadAssetBundles.Instance.CheckAssets(listOfNames.ToArray());
            while (LoadAssetBundles.Instance.isSearchingSprites)
            {
                yield return null;
            }
        }
        else
        {
            UnitManager.Instance.UpdateInventory();
        }


        // Five slots are built, so currentUnitsImages needs at least five entries.
        _current_Units = new monsterUnit[5];
        for (int i = 0; i < _current_Units.Length; i++)
        {
            currentUnitsImages[i].GetComponent<Button>().interactable = true;
            currentUnitsImages[i].GetComponent<Drag_N_Drop>().enabled = true;
            currentUnitsImages[i].GetComponent<Dropper>().IsActive = true;
            // In the tutorial, every slot except index 1 loses its click and drop; Drag_N_Drop
            // stays enabled on all of them.
            if (!ConversationManager.TutorialCompleted)
            {
                if (i != 1)
                {
                    currentUnitsImages[i].GetComponent<Button>().interactable = false;
                    currentUnitsImages[i].GetComponent<Dropper>().IsActive = false;
                }
            }
        }

        // Each saved ID maps to the first inventory unit with that inventoryID, or to null;
        // SaveData_CurrentTeam must not be longer than five.
        for (int i = 0; i < UnitManager.SaveData_CurrentTeam.Length; i++)
        {
            _current_Units[i] = UnitManager.inventoryUnits.Find(unit => unit.inventoryID == UnitManager.SaveData_CurrentTeam[i]);
        }

        // Slot 0 must hold a unit; if it is empty, the first inventory unit moves there. If that
        // unit already sat in another slot, that slot is cleared in the local array, units_Current
        // and the save data (-1), so the unit is not listed twice. Example: [null, A, B] with A
        // first in inventory becomes [A, null, B].
        if (_current_Units[0] == null)
        {
            int slot = Array.IndexOf(_current_Units, UnitManager.inventoryUnits[0]);
            if (slot > 0)
            {
                _current_Units[slot] = UnitManager.units_Current[slot] = null;
                UnitManager.SaveData_CurrentTeam[slot] = -1;
            }
            _current_Units[0] = UnitManager.inventoryUnits[0];
            UnitManager.units_Current[0] = UnitManager.inventoryUnits[0];
            UnitManager.SaveData_CurrentTeam[0] = UnitManager.inventoryUnits[0].inventoryID;
        }

        for (int i = 0; i < _current_Units.Length; i++)
        {
            if (_current_Units[i] != null)
            {
                currentUnitsImages[i].unitIcon.sprite = _current_Units[i].GetMenuIcon();
                currentUnitsImages[i].unit = _current_Units[i];
                // While fusion ingredients are being picked, a team member already chosen as an
                // ingredient becomes non-clickable.
                if (ConversationManager.SelectingIngredient)
                {
                    if (menScript_FuseUnits.self.unit_Ingredients.ToList().Find(x => !x.isNull && x.unit.inventoryID == currentUnitsImages[i].unit.inventoryID) != null)
                    {
                        currentUnitsImages[i].GetComponent<Button>().interactable = false;
                    }
                }
                // Totals start from zero after Reset and are built up here from the filled slots.
                AddAtkBonusValueFromUnit(_current_Units[i], true);
            }
            else
            {
                currentUnitsImages[i].Reset();
            }
        }

        // Counts only grid buttons, not team members, so the tutorial unlocks the second unit
        // shown in the grid.
        int posInventory = 0;
        foreach (monsterUnit unit in UnitManager.inventoryUnits)
        {
            // Units already on the team are skipped.
            if (_current_Units.ToList().Find(_ => _ != null && _.inventoryID == unit.inventoryID) != null)
            {
                continue;
            }
            else
            {
                GameObject newUnit = Instantiate(UnitButtonPrefab);
                newUnit.transform.SetParent(UnitsGrid.transform, false);
                newUnit.GetComponent<UnitSelecting>().unit = unit;
                newUnit.GetComponent<UnitSelecting>().Draw();
                newUnit.GetComponent<Dropper>().IsActive = true;
                if (ConversationManager.SelectingIngredient)
                {
                    if (menScript_FuseUnits.self.unit_Ingredients.ToList().Find(x => x.isNull == false && x.unit.inventoryID == unit.inventoryID) != null)
                    {
                        newUnit.GetComponent<Button>().interactable = false;
                    }
                }
                else if (!ConversationManager.TutorialCompleted)
                {
                    if (posInventory != 1)
                    {
                        newUnit.GetComponent<Button>().interactable = false;
                        newUnit.GetComponent<Dropper>().IsActive = false;
                    }
                }

                posInventory++;
                _spawnedButtons.Add(newUnit);
            }
        }

        inventoryUnitsCount = UnitManager.inventoryUnits.Count;
        // Capacity label reads total over maximum, for example "12/50".
        Attributes[(int)Enums.InventoryAttributes.INVENTORY_CAPACITY].valueText.text = inventoryUnitsCount + "/" + UnitManager.MaxInventorySize;
    }

    public void RemoveFromInventory(GameObject unit)
    {
        Destroy(unit);
    }

    /// <summary>
    /// Zeroes every total and label, clears all slot images and destroys the grid buttons this
    /// screen spawned.
    /// </summary>
    void Reset()
    {
        foreach (var item in Attributes)
        {
            item.valueText.text = "0";
            item.value = 0;
        }
        for (int i = 0; i < currentUnitsImages.Length; i++)
        {
            currentUnitsImages[i].Reset();
        }
        foreach (GameObject obj in _spawnedButtons)
        {
            Destroy(obj);
        }
        _spawnedButtons.Clear();
    }

    /// <summary>
    /// One step of 0.05 per call, separate from the held scrolling in Update.
    /// </summary>
    public void ScrollPanel(bool moveUp)
    {
        if (moveUp)
        {
            scrollBar.value += 0.05f;
        }
        else
        {
            scrollBar.value -= 0.05f;
        }
    }

    /// <summary>
    /// Sets only the direction; BeginScroll starts or stops the motion.
    /// </summary>
    public void SelectTheWay(bool moveUp)
    {
        if (moveUp)
        {
            _isUp = true;
        }
        else
        {
            _isUp = false;
        }
    }

    public void BeginScroll(bool moveUp)
    {
        if (moveUp)
        {
            _isScrolling = true;
        }
        else
        {
            _isScrolling = false;
        }
    }
}
