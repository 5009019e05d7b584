/*
 * Sets the shared inventory mode that the unit list works in: none when this menu opens and it
 * becomes the current menu, then viewing or selling when a button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class menScript_Manage : MonoBehaviour
{
    public menScript_ViewUnits ViewUnits;
    // Use this for initialization
    void OnEnable()
    {
        GlobalVals.currentMenu = gameObject;
        GlobalVals.current_inventoryMode = inventoryMode.None;
    }

    public void inventory_View()
    {
        GlobalVals.current_inventoryMode = inventoryMode.Viewing;
    }

    public void inventory_Sell()
    {
        GoogleAnalyticsV4.instance.LogScreen("Selling Screen");
        GlobalVals.current_inventoryMode = inventoryMode.Selling;
    }
}
