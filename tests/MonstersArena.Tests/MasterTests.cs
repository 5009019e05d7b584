/*
 * Drives the main menu through the Play helpers, starting from a veteran save. The tests open the
 * current master's panel, then the change-master screen with its type tabs and the cards each tab
 * lists, then buy a master with coins or diamonds and use it. Each test checks the shown texts,
 * the coins and diamonds in GlobalVals, the state of MastersManager and the User returned by
 * Play.Saved. Masters must be called while the ChangeMaster page is shown, because it clicks that
 * page's type tab and waits for the tab's cards.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The master panel, the change-master screen, buying a master with coins or diamonds, using one.</summary>
    public class MasterTests
    {
        [Fact]
        public void ThePanelShowsTheMasterAndABoughtMasterIsUsedAndSaved() => Sandbox.Run(BuyAndUse);

        static void BuyAndUse()
        {
            // 6000 coins and no diamonds: enough for Fortuna's 5000 coins, too few for Midas' 30
            // diamonds.
            Play.Start(Play.Veteran(6000, 0, 1, 6));
            GameObject panel = OpenPanel();
            ms_master_panel shown = panel.GetComponent<ms_master_panel>();
            Assert.Equal(("Marin", "WATER", "2", "50/408"), (shown.Name.text, shown.ExpertiseValue.text, shown.LvLinfo.text, shown.XPinfo.text));
            Assert.Equal("W-Aura", shown.skillUnit_Name.text);
            Master marin = MastersManager.Instance.currentMaster;
            Assert.Equal(("master_water_m1", "portrait_water_m1"), (marin.gameIconName, marin.menuIconName));

            Play.Click(panel, "ChangeMaster");
            Assert.False(panel.activeSelf);
            MasterUIShop[] light = Masters("LIGHT");
            // The cards come in this order, so light[1] is master 10, which the save already owns,
            // light[2] is Fortuna (11) and light[3] is Midas (18).
            Assert.Equal(new[] { 9, 10, 11, 18 }, light.Select(master => master.masterID));
            Assert.True(light[1].ButtonUse.activeSelf && !light[1].ButtonBuy.activeSelf);
            MasterUIShop fortuna = light[2], midas = light[3];
            Assert.Equal((true, "5000", false), (fortuna.CoinsValues.gameObject.activeSelf, fortuna.CoinsValues.text, fortuna.ButtonUse.activeSelf));
            Assert.Equal((true, "30"), (midas.DiamondValues.gameObject.activeSelf, midas.DiamondValues.text));

            // another master's card: no experience, no change button
            Play.Click(midas.gameObject, "Info");
            // Info on a master other than the current one reuses the same panel, with empty
            // experience text and the change button hidden.
            Assert.Equal(("Midas", string.Empty, false), (shown.Name.text, shown.XPinfo.text, shown.ChangeMasterGO.activeSelf));
            Play.Click(panel, "Close");

            Play.Click(fortuna.ButtonBuy.GetComponent<Button>());
            // 6000 coins less Fortuna's 5000 leave 1000.
            Assert.Equal(1000, GlobalVals.CoinsFound);
            Assert.Contains(11, MastersManager.SaveData_EarnedMasters);
            Assert.True(fortuna.ButtonUse.activeSelf && !fortuna.ButtonBuy.activeSelf && !fortuna.CoinsValues.gameObject.activeSelf);
            Play.Click(fortuna.ButtonUse.GetComponent<Button>());
            Assert.Equal("Fortuna", MastersManager.Instance.currentMaster.name);

            // back on the master panel, showing the master now in use, over the home screen and its menus
            Play.Wait(0.5f);
            Assert.True(panel.activeInHierarchy);
            Assert.Equal(("Fortuna", "2", "menu_main"), (shown.Name.text, shown.LvLinfo.text, ms_PageController.self.currentPage.pageName));
            // The lower menu must sit at its local origin again, and its World Map button must
            // then open the chapter choice.
            Assert.Equal(Vector3.zero, ms_PageController.self.MenuLower.transform.localPosition);
            Play.Click(panel, "Close");
            Play.Click(ms_PageController.self.HomeScreen_Main, "MenuLower/Menu_WorldMap");
            Assert.True(menScript_mainMenu.self.uiObj_ChapterSelect.activeInHierarchy);

            User saved = Play.Saved();
            saved.GetProperty("Leader", out int leader);
            saved.GetProperty("Coins", out int coins);
            saved.GetProperty("SaveData_EarnedMasters", out string earned);
            Assert.Equal((11, 1000), (leader, coins));
            // The earned list is read as pipe-separated IDs with a trailing pipe. Adding a leading
            // pipe makes the first ID matchable too, so "10|11|" becomes "|10|11|" and contains
            // "|11|", while an ID such as 111 would not match.
            Assert.Contains("|11|", "|" + earned);
            Play.NoErrors();
        }

        [Fact]
        public void AMasterIsBoughtOnlyWithEnoughCoinsOrDiamonds() => Sandbox.Run(NotEnough);

        static void NotEnough()
        {
            // 4000 coins and 20 diamonds: short of Fortuna's 5000 coins and of Midas' 30 diamonds,
            // but enough for a 10-diamond master.
            Play.Start(Play.Veteran(4000, 20, 1, 6));
            Play.Click(OpenPanel(), "ChangeMaster");
            MasterUIShop[] light = Masters("LIGHT");
            Play.Click(light[2].ButtonBuy.GetComponent<Button>());
            Assert.True(Play.Page("NomoreCoinsPopup").activeSelf);
            Assert.False(Play.Page("NomoregemsPopup").activeSelf);
            Play.Click(light[3].ButtonBuy.GetComponent<Button>());
            Assert.True(Play.Page("NomoregemsPopup").activeSelf);
            // Neither refused purchase spends anything or marks the master as earned.
            Assert.Equal((4000, 20), (GlobalVals.CoinsFound, GlobalVals.Diamonds));
            Assert.DoesNotContain(11, MastersManager.SaveData_EarnedMasters);
            Assert.DoesNotContain(18, MastersManager.SaveData_EarnedMasters);

            Play.Click(Play.Page("ChangeMaster"), "Back");
            MasterUIShop ares = Masters("FIRE").Single(master => master.masterID == 15);
            Play.Click(ares.ButtonBuy.GetComponent<Button>());
            // Ares costs 10 diamonds: 20 less 10 leave 10, and his ID 15 is saved.
            Assert.Equal((4000, 10), (GlobalVals.CoinsFound, GlobalVals.Diamonds));
            User saved = Play.Saved();
            saved.GetProperty("Diamonds", out int diamonds);
            saved.GetProperty("SaveData_EarnedMasters", out string earned);
            Assert.Equal(10, diamonds);
            Assert.Contains("|15|", "|" + earned);
            Play.NoErrors();
        }

        /// <summary>From the home screen, the button that opens the current master's panel.</summary>
        static GameObject OpenPanel()
        {
            // Waits for the home screen first, because the panel's button is on it.
            Play.Until(() => ms_PageController.self.HomeScreen_Main.activeInHierarchy, "the home screen");
            Play.Click(ms_PageController.self.HomeScreen_Main, "OpenMaster");
            GameObject panel = Play.Page("MasterPanel");
            Assert.True(panel.activeInHierarchy);
            return panel;
        }

        /// <summary>On the change-master screen: picks a type and waits for its masters' cards.</summary>
        static MasterUIShop[] Masters(string type)
        {
            GameObject page = Play.Page("ChangeMaster");
            Play.Click(page, "MasterTypes/" + type);
            // The number of cards to wait for is the number of database masters whose type name
            // equals the tab's name. The cards are returned only once all of them exist, in
            // hierarchy order.
            int count = MastersManager.Instance.MastersDataBase.Count(master => master.masterType.ToString() == type);
            Transform list = page.GetComponent<ChangeMasterScreen>().mastersPanel;
            Play.Until(() => list.GetComponentsInChildren<MasterUIShop>().Length == count, "the " + type + " masters");
            return list.GetComponentsInChildren<MasterUIShop>();
        }
    }
}
