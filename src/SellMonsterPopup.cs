/*
 * Confirms the sale of a monster unit. Show fills the popup with the unit's name, price and icon.
 * SellUnit credits the unit's cost in coins, removes the unit from inventory, logs the sale and
 * switches the inventory mode to Selling. HideForever saves a flag for the popup's ID on the
 * current user, which lets later calls of Show skip the popup and sell at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class SellMonsterPopup : MonoBehaviour
{
    string ID;
    public Text monsterName,
    coinsCount;
    public Image monsterIcon;
    public GameObject promptHide,
    buttonNo;
    /// <summary>
    /// Inventory mode saved by SellUnit before it switches the mode to Selling.
    /// </summary>
    public static inventoryMode lastInventoryMode;
    public monsterUnit unit;

    public void HideForever()
    {
        DatabaseManager.currentUser.AddProperty(ID, true);
    }

    public void Show(string id, string coinsCount, string monsterName, Sprite monsterIcon, 
        bool canShowAgain, bool isQuestion, monsterUnit unit)
    {
        ID = id;

        if (!isQuestion) { buttonNo.SetActive(false); }
        else { buttonNo.SetActive(true); }

        this.monsterIcon.sprite = monsterIcon;
        this.monsterName.text = monsterName;
        this.coinsCount.text = coinsCount;
        this.unit = unit;

        // Only popups that can be suppressed show the hide prompt and check the stored flag. When
        // the flag is true the popup stays hidden, ConfirmationChoice is set to 1 as if the player
        // had confirmed, and the sale runs immediately.
        if (canShowAgain)
        {
            promptHide.SetActive(true);

            bool hide = false;
            DatabaseManager.currentUser.GetProperty(ID, out hide);

            if (hide)
            {
                gameObject.SetActive(false);
                GlobalVals.ConfirmationChoice = 1;
                SellUnit();
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            gameObject.SetActive(true);
            promptHide.SetActive(false);
        }
    }

    public void SellUnit()
    {
        GoogleAnalyticsV4.instance.LogEvent("Units", "Sold", unit.Name, unit.Cost);

        lastInventoryMode = GlobalVals.current_inventoryMode;
        GlobalVals.current_inventoryMode = inventoryMode.Selling;

        GlobalVals.CoinsFound += unit.Cost;
        UnitManager.RemoveUnitFromInventory(unit);

        gameObject.SetActive(false);
    }
}
