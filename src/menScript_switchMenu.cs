/*
 * Switches between menu panels and keeps a one-step history on the current page, so SwitchBack can
 * return to the panel shown before. A tutorial lock or the static CanSwitch flag can block Switch,
 * and Switch also sets tutorial flags when certain panels open.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class menScript_switchMenu : MonoBehaviour
{
    public bool disableCurrent;
    public bool GoToLast;
    public GameObject menuToDisable;
    public GameObject menuToEnable;

    /// <summary>
    /// Static, so setting it false blocks Switch on every instance; SwitchBack does not check it.
    /// </summary>
    static public bool CanSwitch = true;

    void Start()
    {
    }

    public void Switch()
    {
        if (ConversationManager.lockSwitchBySelectMissionTwo || !CanSwitch)
            return;

        menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);

        // With no explicit panel to hide, each entry in the page controller's MenuScreens list is
        // hidden first.
        if (menuToDisable == null)
            foreach (GameObject tmp in ms_PageController.self.MenuScreens)
            {
                if (tmp != null)
                    tmp.SetActive(false);
            }

        if (disableCurrent)
        {
            if (GlobalVals.currentMenu)
                GlobalVals.currentMenu.SetActive(false);
        }
        else if (menuToDisable)
            menuToDisable.SetActive(false);

        // GoToLast reshows the previous GlobalVals.currentMenu, yet currentMenu is still
        // reassigned to menuToEnable at the end.
        if (GoToLast)
        {
            GlobalVals.currentMenu.SetActive(true);
        }
        else
            if (menuToEnable != null)
        {
            menuToEnable.SetActive(true);
            // Only one step is remembered: the page being left becomes previousLocalPage and
            // overwrites whatever was there.
            ms_PageController.self.currentPage.previousLocalPage = ms_PageController.self.currentPage.currentLocalPage;
            ms_PageController.self.currentPage.currentLocalPage = menuToEnable;

            if (!ConversationManager.TutorialCompleted)
            {
                if (menuToEnable.name == "Characters")
                {
                    ConversationManager.teamManage = true;
                }
                else if (menuToEnable.name == "UnitName")
                {
                    ConversationManager.teamChooseMonster = true;
                }
            }
        }

        if (menuToDisable != null)
            menuToDisable.SetActive(false);

        GlobalVals.currentMenu = menuToEnable;
    }

    public void SwitchBack()
    {
        if (ConversationManager.lockSwitchBySelectMissionTwo)
            return;

        ConversationManager.SelectingIngredient = false;

        menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);

        if (menuToDisable == null)
            foreach (GameObject tmp in ms_PageController.self.MenuScreens)
            {
                if (tmp != null)
                    tmp.SetActive(false);
            }

        // SwitchBack rewrites this component's menuToEnable and menuToDisable from the page
        // history, so a later Switch on it targets these panels; two calls in a row toggle between
        // the same two panels.
        menuToEnable = ms_PageController.self.currentPage.previousLocalPage;
        menuToDisable = ms_PageController.self.currentPage.currentLocalPage;

        if (disableCurrent)
        {
            if (GlobalVals.currentMenu)
                GlobalVals.currentMenu.SetActive(false);
        }
        else if (menuToDisable)
            menuToDisable.SetActive(false);

        if (GoToLast)
        {
            GlobalVals.currentMenu.SetActive(true);
        }
        else
            if (menuToEnable != null)
        {
            menuToEnable.SetActive(true);
            ms_PageController.self.currentPage.previousLocalPage = ms_PageController.self.currentPage.currentLocalPage;
            ms_PageController.self.currentPage.currentLocalPage = menuToEnable;
        }

        if (menuToDisable != null)
            menuToDisable.SetActive(false);

        GlobalVals.currentMenu = menuToEnable;
    }

    public void RemoveLast()
    {
        // With menuToDisable cleared, the next Switch or SwitchBack on this component hides all
        // MenuScreens entries.
        ms_PageController.self.currentPage.previousLocalPage = null;
        menuToDisable = null;
    }
}
