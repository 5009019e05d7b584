/*
 * Shows the current inventory capacity and lets the player trade one diamond for five more
 * inventory slots after a confirmation popup, or sends the player to the BuyGems page when they
 * have no diamonds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IncreaseInventoryScreen : MonoBehaviour {

    public Text currentCapacity;

    void OnEnable() {
        currentCapacity.text = "CURRENT CAPACITY: " + UnitManager.MaxInventorySize;
    }

    public void Expand() {
        StartCoroutine(ExpandCoroutine());
    }

    /// <summary>
    /// Waits frame by frame until the shared confirm popup deactivates, then reads
    /// GlobalVals.ConfirmationChoice, where 1 means confirmed; any other value ends the coroutine
    /// with no change.
    /// </summary>
    private IEnumerator ExpandCoroutine() {
        menScript_mainMenu.self.uiPopup_Confirm.Show(DatabaseManager.GetPrefsPromp(1),
            "Are you sure you want to Increase Inventory? Cost: 1 Diamond", true, true);
        while (menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf) {
            yield return null;
        }

        if (GlobalVals.ConfirmationChoice == 1)
        {
            if (GlobalVals.Diamonds > 0)
            {
                GlobalVals.Diamonds--;
                // Capacity grows by 5 per diamond, so 20 becomes 25, and the profile is saved to
                // the database before the menu switches away.
                UnitManager.MaxInventorySize += 5;
                ms_PageController.self.ShowConnectingScreen();
                DatabaseManager.self.UpdateUserProfile();
                ms_PageController.self.HideConnectingScreen();
                GetComponent<menScript_switchMenu>().Switch();
            }
            else
            {
                menScript_switchMenu buttonAction = ms_PageController.self.gameObject.GetComponent<menScript_switchMenu>();
                buttonAction.menuToEnable =
                    ms_PageController.self.UIPages.Find(page => page.pageName == "BuyGems").pageObject;
                buttonAction.menuToDisable = gameObject;
                buttonAction.Switch();
            }
        }
    }
}
