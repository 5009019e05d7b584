/*
 * Sets up in-app purchases through an SDK store module. On start it registers ten gem and coin
 * product IDs and loads the store inventory. Buttons call Purchase, which shows a screen block and
 * starts the store purchase. The completion callback credits gems or coins to GlobalVals and saves
 * the profile. FinishPurchase toggles m_screenBlock; it is called with false before a purchase and
 * is also the inventory-load callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using GameSDK;

public class IAPmanager : MonoBehaviour
{
    public GameObject m_screenBlock;
    
    void Start()
    {
        // Instance is set here, so IAPbutton.Purchase and GetPrice work only after this Start has
        // run.
        Instance = this;

        List<string> products = new List<string>();
        products.Add("com.monstersarena.mac.5gems");
        products.Add("com.monstersarena.mac.11gems");
        products.Add("com.monstersarena.mac.25gems");
        products.Add("com.monstersarena.mac.65gems");
        products.Add("com.monstersarena.mac.150gems");

        products.Add("com.monstersarena.mac.5000coins");
        products.Add("com.monstersarena.mac.11000coins");
        products.Add("com.monstersarena.mac.25000coins");
        products.Add("com.monstersarena.mac.65000coins");
        products.Add("com.monstersarena.mac.150000coins");

        IAPModule IAPModule = SDKModulesManager.GetSDKModule<IAPModule>();
        IAPModule.AddProducts(products);
        // FinishPurchase serves as the load callback: a true argument hides m_screenBlock, and
        // false shows it.
        IAPModule.LoadInventory(FinishPurchase);
    }

    public static IAPmanager Instance { get; private set; }

    public string GetPrice(IAPbutton idb)
    {
        IAPModule IAPModule = SDKModulesManager.GetSDKModule<IAPModule>();

        return IAPModule.GetPrice(GetID(idb));
    }

    public void Purchase(IAPbutton iap)
    {
        // Showing the screen block first keeps input blocked while the store handles the purchase;
        // UnlockContentForProduct is passed in as the completion callback.
        FinishPurchase(false);
        IAPModule iapmodule = SDKModulesManager.GetSDKModule<IAPModule>();
        iapmodule.PurchaseProduct(GetID(iap), UnlockContentForProduct);
    }

    /// <summary>
    /// The standalone field is the ID used for both the price lookup and the purchase.
    /// </summary>
    private string GetID(IAPbutton idb)
    {
        return idb.itemID_Standalone;
    }

    private void FinishPurchase(bool value)
    {
        m_screenBlock.SetActive(!value);
    }

    private void UnlockContentForProduct(string iapID)
    {
        menScript_mainMenu.self.uiPopup_Confirm.Show(DatabaseManager.GetPrefsPromp(2) , "Your transaction is complete! Thank you!" , false, false);

        // Each known ID adds its fixed amount; for example, the 25-gem ID adds 25 Diamonds. An ID
        // not listed changes no currency, but the popup and profile update still run.
        switch (iapID)
        {
            case "com.monstersarena.mac.5gems":
                GlobalVals.Diamonds += 5;
                break;
            case "com.monstersarena.mac.11gems":
                GlobalVals.Diamonds += 11;
                break;
            case "com.monstersarena.mac.25gems":
                GlobalVals.Diamonds += 25;
                break;
            case "com.monstersarena.mac.65gems":
                GlobalVals.Diamonds += 65;
                break;
            case "com.monstersarena.mac.150gems":
                GlobalVals.Diamonds += 150;
                break;
            case "com.monstersarena.mac.150000coins":
                GlobalVals.CoinsFound += 150000;
                break;
            case "com.monstersarena.mac.65000coins":
                GlobalVals.CoinsFound += 65000;
                break;
            case "com.monstersarena.mac.25000coins":
                GlobalVals.CoinsFound += 25000;
                break;
            case "com.monstersarena.mac.11000coins":
                GlobalVals.CoinsFound += 11000;
                break;
            case "com.monstersarena.mac.5000coins":
                GlobalVals.CoinsFound += 5000;
                break;
        }

        // Runs after the switch, so the saved profile includes the credited amounts.
        DatabaseManager.self.UpdateUserProfile();
    }
}
