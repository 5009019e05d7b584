/*
 * Shop card for one master, chosen by masterID, which can make that master current, buy it with
 * coins and diamonds, or open its info panel. Using and buying both persist the result through
 * DatabaseManager.UpdateUserProfile.
 */
using UnityEngine;
using UnityEngine.UI;

public class MasterUIShop : MonoBehaviour
{
    public Image MasterImage;
    public Image MasterTypeIcon;
    public GameObject ButtonUse, ButtonBuy;
    public Text AttBonusValue, HPBonusValue, SkillNameValue;
    public Text DiamondValues, CoinsValues;
    public int masterID;
    [HideInInspector] public ms_master_panel m_MasterPanel;

    public void UseMaster()
    {
        string fatherPageName = transform.GetComponentInParent<MasterUIShop>().name;
        // The current master is set before the profile update, because UpdateUserProfile saves
        // currentMaster's iD as "Leader". The page then switches back to the previous local page.
        MastersManager.Instance.currentMaster = MastersManager.Instance.MastersDataBase.Find(master => master.iD == masterID);
        MastersManager.Instance.currentMasterImageLogo.sprite = MastersManager.Instance.currentMaster.MenuIcon;
        DatabaseManager.self.UpdateUserProfile();

        var newSwitch = transform.GetComponent<menScript_switchMenu>();
        newSwitch.menuToEnable = ms_PageController.self.currentPage.previousLocalPage;
        newSwitch.Switch();
    }

    public void BuyMaster()
    {
        var unit = MastersManager.Instance.MastersDataBase.Find(master => master.iD == masterID);
        // Missing coins shows the coins popup first; only when coins suffice does missing diamonds
        // show the gems popup.
        if (GlobalVals.CoinsFound < unit.priceCoins)
        {
            ms_PageController.self.UIPages.Find(page => page.pageName == "NomoreCoinsPopup").pageObject.SetActive(true);
        }
        else if (GlobalVals.Diamonds < unit.priceDiamonds)
        {
            ms_PageController.self.UIPages.Find(page => page.pageName == "NomoregemsPopup").pageObject.SetActive(true);
        }
        // The purchase needs both prices met, e.g. 100 coins and 5 diamonds against prices of 80
        // and 0 pass, leaving 20 coins and 5 diamonds.
        if (GlobalVals.CoinsFound >= unit.priceCoins && GlobalVals.Diamonds >= unit.priceDiamonds)
        {
            // The bought ID joins the earned list that UpdateUserProfile writes into the save.
            MastersManager.SaveData_EarnedMasters.Add(unit.iD);
            GlobalVals.CoinsFound -= unit.priceCoins;
            GlobalVals.Diamonds -= unit.priceDiamonds;
            unit.wasBought = true;
            ButtonUse.SetActive(true);
            ButtonBuy.SetActive(false);
            DiamondValues.gameObject.SetActive(false);
            CoinsValues.gameObject.SetActive(false);
            DatabaseManager.self.UpdateUserProfile();
        }
    }

    /// <summary>
    /// Swaps the ChangeMaster page for the named popup page.
    /// </summary>
    void ShowPopup(string popupName)
    {
        var newSwitch = ms_PageController.self.gameObject.GetComponent<menScript_switchMenu>();
        newSwitch.menuToDisable = ms_PageController.self.UIPages.Find(page => page.pageName == "ChangeMaster").pageObject;
        newSwitch.menuToEnable = ms_PageController.self.UIPages.Find(page => page.pageName == popupName).pageObject;
        newSwitch.Switch();
    }

    /// <summary>
    /// Opens the info panel for this card's master, flagged as not the current master.
    /// </summary>
    public void ShowMasterInfo()
    {
        Master mastertoshow = MastersManager.Instance.MastersDataBase.Find(master => master.iD == masterID);
        m_MasterPanel.isCurrentMaster = false;
        m_MasterPanel.m_MasterToShow = mastertoshow;
        m_MasterPanel.gameObject.SetActive(true);
    }
}
