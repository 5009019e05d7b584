/*
 * Shop actions that spend free refills or diamonds on stamina and unit capacity, saving the user
 * profile after each purchase.
 */
using UnityEngine;

public class menScript_Shop : MonoBehaviour
{
    public GameObject uiPopup_Stamina;
    public GameObject popupRestoreStamina;
    public GameObject nomoregems;

    void OnEnable()
    {
    }

    public void BuyStamina()
    {
        // Buying at full stamina does nothing and spends nothing.
        if(ms_StaminaTracker.CurrentStamina == ms_StaminaTracker.MaxStamina)
        {
            return;
        }
        // Free refills are used before diamonds are touched.
        if (GlobalVals.StaminaRefills > 0)
        {
            ms_StaminaTracker.Instance.RestoreStaminaTwo();
            GlobalVals.StaminaRefills--;
            DatabaseManager.self.UpdateUserProfile();
        }
        else
        {
            if (GlobalVals.Diamonds > 0)
            {
                // With no refills left and at least one diamond, the diamond path is taken.
                // Otherwise the no-gems panel opens.
                WaitOnConfirm_StaminaRestore();
            }
            else
            {
                nomoregems.SetActive(true);
            }
        }
    }

    private void WaitOnConfirm_StaminaRestore()
    {
        // Spends one diamond on a restore only when the stored confirmation choice is 1, then
        // saves and shows the restored popup.
        if (GlobalVals.ConfirmationChoice == 1)
        {
            ms_StaminaTracker.Instance.RestoreStamina();
            GlobalVals.Diamonds--;
            DatabaseManager.self.UpdateUserProfile();
            popupRestoreStamina.SetActive(true);
        }
    }

    public void BuyUnitCapacity()
    {
        if (GlobalVals.Diamonds > 0)
        {
            // One diamond buys five more unit slots.
            GlobalVals.UnitCapacity += 5;
            GlobalVals.Diamonds--;
            DatabaseManager.self.UpdateUserProfile();
        }
        else
        {
            menScript_mainMenu.self.OnInsufficientDiamonds();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
