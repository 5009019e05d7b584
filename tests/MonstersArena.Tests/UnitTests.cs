/*
 * Each test starts from a veteran save through Home, optionally edited through User, and moves
 * between pages with the lower menu. Inventory ids follow the order of the monster array from 1000
 * upward. The first five fill the team and the rest go to the characters grid. Actions on the
 * characters screen, units list, unit screen, fuse, evolve, sell, summon and inventory pages are
 * checked both on screen and in the save read back through Play.Saved, SavedTeam and SavedUnits.
 * Most tests run several scenarios in a row, so each step depends on the save state the previous
 * step left behind.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The team, units list and unit screen, fuse, evolve, sell, summon, inventory size.</summary>
    public class UnitTests
    {
        // ---- helpers ----

        /// <summary>A veteran's save (Play.Veteran) changed by `edit` before the game starts; the game is started on it.</summary>
        static void Home(int coins, int diamonds, int[] monsters, Action<User> edit = null)
        {
            // Play.Veteran writes the save. An edit loads it by file name, changes it and writes
            // it back before Play.Start, so the game loads the edited save.
            string folder = Play.Veteran(coins, diamonds, monsters);
            if (edit != null)
            {
                User user = new User();
                user.Load(DatabaseManager.m_saveFileName);
                edit(user);
                user.Save(DatabaseManager.m_saveFileName);
            }
            Play.Start(folder);
            Play.Until(() => ms_PageController.self.HomeScreen_Main.activeInHierarchy, "the home screen");
        }

        /// <summary>Sets the level of the monster saved as inventory id `id` (Veteran numbers them 1000, 1001...).</summary>
        static void Level(User user, int id, int level)
        {
            // AddProperty sets a property that may already exist. Find matches by inventory id,
            // for example 1002 for the third monster.
            user.InventoryList.Find(unit => unit.ID == id).AddProperty("Level", level);
        }

        static GameObject Menu(string page)
        {
            Play.Click(ms_PageController.self.HomeScreen_Main, "MenuLower/Menu_" + page);
            return Play.Page(page);
        }

        static void Yes()
        {
            // Yes is clicked on the shared confirmation popup used by fuse, sell, summon and
            // expand.
            Play.Click(menScript_mainMenu.self.uiPopup_Confirm.gameObject, "Yes");
        }

        static string SavedTeam()
        {
            Play.Saved().GetProperty("SaveData_CurrentTeam", out string team);
            return team;
        }

        static int[] SavedUnits(User saved = null)
        {
            // The saved unit ids come back in save order. Passing an already-read User avoids a
            // second read of the save.
            return (saved ?? Play.Saved()).InventoryList.Select(unit => { unit.GetProperty("unitID", out int id); return id; }).ToArray();
        }

        /// <summary>Waits until the characters screen has drawn the team and the grid.</summary>
        static CharactersScreen Characters()
        {
            CharactersScreen screen = Play.Page("Characters").GetComponent<CharactersScreen>();
            // The screen counts as drawn once the seventh attribute text contains "/", as in
            // "6/25".
            Play.Until(() => screen.gameObject.activeInHierarchy && screen.Attributes[6].valueText.text.Contains("/"), "the characters screen");
            Play.Wait(0.1f);
            return screen;
        }

        static UnitSelecting Slot(CharactersScreen screen, int slot)
        {
            return screen.currentUnitsImages[slot];
        }

        static UnitSelecting Grid(CharactersScreen screen, int inventoryID)
        {
            // First finds the grid button by inventory id and throws when no such unit is in the
            // grid.
            return screen.UnitsGrid.GetComponentsInChildren<UnitSelecting>().First(button => button.unit.inventoryID == inventoryID);
        }

        /// <summary>Clicks a unit on the characters screen and waits for its unit screen.</summary>
        static UnitScreen OpenUnit(UnitSelecting button)
        {
            // The name is taken before the click, so the wait matches this unit and not a unit
            // screen still showing an earlier one.
            string name = button.unit.Name;
            Play.Click(button.GetComponent<Button>());
            UnitScreen screen = Play.Page("UnitName").GetComponent<UnitScreen>();
            Play.Until(() => screen.gameObject.activeInHierarchy && screen.UnitNameText.text == name, "the unit screen of " + name);
            return screen;
        }

        /// <summary>The units list's button of the unit with that inventory id.</summary>
        static ms_vu_unitButton Listed(int inventoryID)
        {
            Transform content = Play.Page("ViewUnits").GetComponentInChildren<menScript_ViewUnits>().uiObj_scrollViewContent;
            // The button is looked up again after the wait rather than kept from the predicate.
            Play.Until(() => content.GetComponentsInChildren<ms_vu_unitButton>().Any(b => b.unit != null && b.unit.inventoryID == inventoryID), "the units list");
            Play.Wait(0.1f);
            return content.GetComponentsInChildren<ms_vu_unitButton>().First(b => b.unit != null && b.unit.inventoryID == inventoryID);
        }

        // ---- 9. Team ----

        [Fact]
        public void TheTeamChangesByDragAndDropAndInTheTeamEditScreen() => Sandbox.Run(Team);

        static void Team()
        {
            // Six monsters: inventory ids 1000 to 1004 fill the team and 1005 is alone in the
            // grid.
            Home(0, 0, new[] { 1, 6, 11, 16, 21, 4 });
            Menu("Characters");
            CharactersScreen screen = Characters();
            Assert.Equal(new[] { 1000, 1001, 1002, 1003, 1004 }, Enumerable.Range(0, 5).Select(i => Slot(screen, i).unit.inventoryID));
            Assert.Equal(new[] { 1005 }, screen.UnitsGrid.GetComponentsInChildren<UnitSelecting>().Select(b => b.unit.inventoryID));
            Assert.Equal(new[] { "300", "20", "20", "20", "20", "20", "6/25" }, screen.Attributes.Select(a => a.valueText.text));

            // Dropping a grid unit on a team slot swaps them. 1001 moves to the grid, and the save
            // is written at once.
            Play.DragUnit(Grid(screen, 1005), Slot(screen, 1));
            Assert.Equal("1000|1005|1002|1003|1004|", SavedTeam());
            // The screen is fetched again after each change, waiting until it is redrawn.
            screen = Characters();
            Assert.Equal(1005, Slot(screen, 1).unit.inventoryID);
            Assert.Equal(1001, Grid(screen, 1001).unit.inventoryID);

            // Dragging slot 2 onto slot 1 swaps the two members, "1000|1005|1002|..." becoming
            // "1000|1002|1005|...".
            Play.DragUnit(Slot(screen, 2), Slot(screen, 1));
            Assert.Equal("1000|1002|1005|1003|1004|", SavedTeam());

            // team edit: leader skill and stats, replace a member, remove a member
            GameObject manage = Menu("Manage");
            Play.Click(manage, "Team");
            menScript_TeamEdit edit = Play.Page("TeamEdit").GetComponent<menScript_TeamEdit>();
            Play.Until(() => edit.stat_hp.text != "", "the team's stats");
            Assert.Equal(("W-Break", "300", "60"), (edit.leaderSkill_name.text, edit.stat_hp.text, edit.stat_water.text));

            // Clicking roster slot 3 and then a listed unit replaces 1003 with 1001.
            Play.Click(edit.teamRoster[3].GetComponent<Button>());
            Play.Click(Listed(1001).button);
            Assert.Equal("1000|1002|1005|1001|1004|", SavedTeam());
            Play.Until(() => edit.gameObject.activeInHierarchy, "the team edit screen");

            Play.Click(edit.teamRoster[4].GetComponent<Button>());
            Transform content = Play.Page("ViewUnits").GetComponentInChildren<menScript_ViewUnits>().uiObj_scrollViewContent;
            // The remove entry is an instantiated clone, found by its "(Clone)" name once the list
            // has built it.
            Play.Until(() => content.Find("RemoveTeamUnit(Clone)") != null, "the remove button");
            Play.Click(content.Find("RemoveTeamUnit(Clone)").GetComponent<Button>());
            // Removing a member leaves -1 in its slot. The other slots stay where they were.
            Assert.Equal("1000|1002|1005|1001|-1|", SavedTeam());

            // a leader skill that doubles the team's health counts once, however often the screen opens
            UnitManager.units_Current[0].Skill.skill_name = "Beast Master";
            for (int i = 0; i < 2; i++)
            {
                Play.Click(Menu("Manage"), "Team");
                Play.Wait(0.1f);
                // Team health shows 480 on both openings while the leader's own hit_points stay
                // 60, so the boost is not added to the stored unit each time.
                Assert.Equal(("Beast Master", "480", 60), (edit.leaderSkill_name.text, edit.stat_hp.text, UnitManager.units_Current[0].hit_points));
            }
            Play.NoErrors();
        }

        // ---- 10. View units and a unit's profile ----

        [Fact]
        public void TheUnitsListShowsAUnitsPopupAndProfileAndTheUnitScreenItsDetails() => Sandbox.Run(ViewUnits);

        static void ViewUnits()
        {
            // Units 2 and 3 become inventory 1000 and 1001, and the list's first entry is a level
            // 1 Tidehound.
            Home(0, 0, new[] { 2, 3 });
            GameObject manage = Menu("Manage");
            Play.Click(manage, "View");
            menScript_ViewUnits view = Play.Page("ViewUnits").GetComponentInChildren<menScript_ViewUnits>();
            Play.Click(Listed(1000).button);
            Assert.True(view.PopUp_Unit.gameObject.activeSelf);
            Assert.Equal(("Tidehound", "1/20"), (view.PopUp_Unit.Name.text, view.PopUp_Unit.Level.text));
            Play.Click(view.PopUp_Unit.gameObject, "Profile");
            Assert.True(view.PopUp_Profile.gameObject.activeSelf);
            ms_UnitProfileController card = view.PopUp_Profile.GetComponent<ms_UnitProfileController>();
            // Of the five stage stars, only the first two are enabled.
            Assert.Equal(new[] { true, true, false, false, false }, card.stage.Select(star => star.enabled));

            Menu("Characters");
            UnitScreen unit = OpenUnit(Slot(Characters(), 0));
            // Slot 0 is inventory 1000, the same Tidehound, now on its unit screen.
            Assert.Equal(("Powerful", "20", "60", "LVL 1", "0/41"), (unit.ClassText.text, unit.AttBonusText.text, unit.HPText.text, unit.UnitLevel.text, unit.HPinfo.text));
            Assert.Equal(("Tsunami", true, "skill_tsunami"), (unit.skillUnit_Name.text, unit.skillUIObjects[0].activeSelf, unit.skillUnitIcon.sprite?.name));
            Assert.Equal((true, false), (unit.NextEvolutionsImages[0].gameObject.activeSelf, unit.NextEvolutionsImages[1].gameObject.activeSelf));
            Assert.Equal((true, true, true), (unit.m_fuseButton.interactable, unit.m_evolveButton.interactable, unit.m_sell.interactable));
            Play.NoErrors();
        }

        // ---- 11. Fuse ----

        /// <summary>On the fuse screen, picks ingredient slot `slot` from the characters screen (a team slot or a grid unit).</summary>
        static void Ingredient(menScript_FuseUnits fuse, int slot, Func<CharactersScreen, UnitSelecting> pick)
        {
            // Clicking an ingredient slot opens the characters screen, which Characters waits for.
            // After the pick the test waits to be back on the fuse screen.
            Play.Click(fuse.unit_Ingredients[slot].GetComponent<Button>());
            Play.Click(pick(Characters()).GetComponent<Button>());
            Play.Until(() => fuse.gameObject.activeInHierarchy, "the fuse screen");
        }

        static menScript_FuseUnits FuseFromUnitScreen(Func<CharactersScreen, UnitSelecting> basePick)
        {
            Menu("Characters");
            UnitScreen unit = OpenUnit(basePick(Characters()));
            Play.Click(unit.m_fuseButton);
            menScript_FuseUnits fuse = Play.Page("FuseScreen").GetComponent<menScript_FuseUnits>();
            // The fuse screen must be open right after the click, with no wait.
            Assert.True(fuse.gameObject.activeInHierarchy);
            return fuse;
        }

        static void ConfirmFuse(menScript_FuseUnits fuse)
        {
            // Fuse asks for confirmation. The wait then ends on the fused base's unit screen.
            Play.Click(fuse.gameObject, "Fuse");
            Yes();
            Play.Until(() => Play.Page("UnitName").activeInHierarchy, "the fused unit's screen", 20);
            Play.Wait(0.5f);
        }

        [Fact]
        public void FusingPreviewsTheGainsUpgradesTheBaseAndUsesUpTheIngredients() => Sandbox.Run(Fuse);

        static void Fuse()
        {
            // the base is the second Aquapup; ingredients: the first (same type, a team member) and a stronger Mossling
            Home(140, 0, new[] { 6, 1, 11, 16, 21, 1, 9 }, user =>
            {
                user.InventoryList.Find(unit => unit.ID == 1006).AddProperty("atk_points", 40f);
                user.InventoryList.Find(unit => unit.ID == 1006).AddProperty("hit_points", 100);
            });
            menScript_FuseUnits fuse = FuseFromUnitScreen(screen => Grid(screen, 1005));
            // Team slot 1 is 1001, the first Aquapup, so an ingredient can come from the team.
            Ingredient(fuse, 1, screen => Slot(screen, 1));
            Ingredient(fuse, 2, screen => Grid(screen, 1006));
            const string gain = "<color=#FD8848FF>+";
            // Each preview is the current value followed by the gain in a colour tag: level 1 + 1,
            // health 60 + 11, attack 20 + 4, XP 0 + 54 (with a space), and the coin cost 100.
            Assert.Equal(("1" + gain + "1</color>", "60" + gain + "11</color>", "20" + gain + "4</color>", "0<color=#FD8848FF>+ 54</color>", "100"),
                (fuse.UIL_gainedLvl.text, fuse.UIL_gainedHP.text, fuse.UIL_gainedAtt.text, fuse.UIL_XPtoNextLvl.text, fuse.UIL_CoinCost.text));

            ConfirmFuse(fuse);
            User saved = Play.Saved();
            // The saved ids 6, 11, 16, 21, 1 show that both ingredients (1001 and 1006) are gone
            // and the base 1005 remains.
            Assert.Equal(new[] { 6, 11, 16, 21, 1 }, SavedUnits(saved));
            Inventory fused = saved.InventoryList.Find(unit => unit.ID == 1005);
            fused.GetProperty("Level", out int level);
            fused.GetProperty("atk_points", out float atk);
            fused.GetProperty("hit_points", out int hp);
            fused.GetProperty("Experience", out int exp);
            fused.GetProperty("Cost", out int cost);
            saved.GetProperty("Coins", out int coins);
            // The preview is applied: level 2, attack 20 + 4 = 24, health 60 + 11 = 71, 54 XP, and
            // coins 140 - 100 = 40.
            Assert.Equal((2, 24f, 71, 54, 125, 40), (level, atk, hp, exp, cost, coins));
            // Team slot 1 becomes -1 because its unit was used up.
            Assert.Equal("1000|-1|1002|1003|1004|", SavedTeam());
            Assert.Equal("24", Play.Page("UnitName").GetComponent<UnitScreen>().AttBonusText.text);

            // without the coins the "not enough coins" popup shows
            fuse = FuseFromUnitScreen(screen => Slot(screen, 0));
            // With only 40 coins left, the second fuse shows the coins popup instead of the
            // confirmation.
            Ingredient(fuse, 1, screen => Slot(screen, 2));
            Play.Click(fuse.gameObject, "Fuse");
            Assert.True(Play.Page("NomoreCoinsPopup").activeInHierarchy);
            Assert.False(menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf);
            Play.NoErrors();
        }

        [Fact]
        public void FusionXPRaisesLevelsUpToTheMaxLevel() => Sandbox.Run(FuseLevels);

        static void FuseLevels()
        {
            // Ids 1000 to 1004 are units 1, 6, 4, 9 and 1 at levels 1, 9, 5, 10 and 1. The grid
            // holds 1005 (unit 4) at level 3.
            Home(5000, 0, new[] { 1, 6, 4, 9, 1, 4 }, user => { Level(user, 1001, 9); Level(user, 1002, 5); Level(user, 1003, 10); Level(user, 1005, 3); });
            // a level 5 ingredient gives 1380 XP: three levels for a level 1 base
            menScript_FuseUnits fuse = FuseFromUnitScreen(screen => Slot(screen, 0));
            Ingredient(fuse, 1, screen => Slot(screen, 2));
            Assert.Equal("1<color=#FD8848FF>+3</color>", fuse.UIL_gainedLvl.text);
            ConfirmFuse(fuse);
            Play.Saved().InventoryList[0].GetProperty("Level", out int level);
            // InventoryList[0] is the base 1000, now at level 1 + 3 = 4.
            Assert.Equal(4, level);

            // a level 10 ingredient takes a level 9 base (max 10) to its max level
            fuse = FuseFromUnitScreen(screen => Slot(screen, 1));
            // Slot 3 still holds 1003 even though slot 2's unit was used in the previous fuse.
            Ingredient(fuse, 1, screen => Slot(screen, 3));
            // The preview shows "MAX" instead of a gain.
            Assert.Equal("MAX", fuse.UIL_gainedLvl.text);
            ConfirmFuse(fuse);
            // The max-level popup appears on the fuse screen after the fuse.
            Assert.True(fuse.UIPop_LevelUpMax.gameObject.activeSelf);
            Play.Saved().InventoryList.Find(unit => unit.ID == 1001).GetProperty("Level", out level);
            Assert.Equal(10, level);
            UnitScreen screen10 = Play.Page("UnitName").GetComponent<UnitScreen>();
            // At max level the unit screen shows "MAX LVL 10" and disables its fuse button.
            Assert.Equal(("MAX LVL 10", false), (screen10.UnitLevel.text, screen10.m_fuseButton.interactable));

            // 330 XP: 41 for level 2, too few for the 408 of level 3; what is left over level 2's own threshold is taken off
            fuse = FuseFromUnitScreen(screen => Slot(screen, 4));
            // The base is 1004 at level 1 and the ingredient is grid unit 1005 at level 3.
            Ingredient(fuse, 1, screen => Grid(screen, 1005));
            Assert.Equal("1<color=#FD8848FF>+1</color>", fuse.UIL_gainedLvl.text);
            ConfirmFuse(fuse);
            Inventory fused = Play.Saved().InventoryList.Find(unit => unit.ID == 1004);
            fused.GetProperty("Level", out level);
            fused.GetProperty("Experience", out int exp);
            Assert.Equal((2, 146), (level, exp));
            Play.NoErrors();
        }

        // ---- 12. Evolve ----

        static menScript_EvolveUnits EvolveFromUnitScreen(int slot)
        {
            Menu("Characters");
            UnitScreen unit = OpenUnit(Slot(Characters(), slot));
            Play.Click(unit.m_evolveButton);
            menScript_EvolveUnits evolve = Play.Page("EvolveScreen").GetComponent<menScript_EvolveUnits>();
            Assert.True(evolve.gameObject.activeInHierarchy);
            return evolve;
        }

        [Fact]
        public void EvolvingTurnsTheBaseIntoItsNextStageForItsMaterialsAndCoins() => Sandbox.Run(Evolve);

        static void Evolve()
        {
            // The team is units 1, 6, 11, 16 and 21, with two unit-4 monsters in the grid as
            // materials.
            Home(1500, 0, new[] { 1, 6, 11, 16, 21, 4, 4 });
            menScript_EvolveUnits evolve = EvolveFromUnitScreen(0);
            Assert.Equal("1000", evolve.UIL_CoinCost.text);
            Play.Click(evolve.gameObject, "Evolve");
            // The animation flag is already set right after the click. The test waits until it
            // clears.
            Assert.True(animScript_Evolve.animating);
            Play.Until(() => !animScript_Evolve.animating, "the evolve animation", 20);

            User saved = Play.Saved();
            // The leader unit 1 becomes unit 2 and both unit-4 materials are gone.
            Assert.Equal(new[] { 2, 6, 11, 16, 21 }, SavedUnits(saved));
            saved.GetProperty("Coins", out int coins);
            // The save shows 1500 - 1000 = 500 coins, the price the screen displayed.
            Assert.Equal(500, coins);
            Assert.Equal("Tidehound", UnitManager.units_Current[0].Name);
            Play.NoErrors();
        }

        [Fact]
        public void EvolvingNeedsEveryMaterialOutsideTheTeamAndTheCoins() => Sandbox.Run(EvolveRules);

        static void EvolveRules()
        {
            // a stage 2 base needs three Bubblets: one of the three is in the team
            Home(500, 0, new[] { 2, 4, 6, 11, 16, 4, 4, 21 });
            menScript_EvolveUnits evolve = EvolveFromUnitScreen(0);
            Play.Click(evolve.gameObject, "Evolve");
            menScript_Popup popup = menScript_mainMenu.self.uiPopup_Confirm;
            Assert.True(popup.gameObject.activeSelf);
            Assert.StartsWith("You need all the monsters", popup.Message.text);
            // Yes only closes the message, and no evolve takes place.
            Play.Click(popup.gameObject, "Yes");

            Menu("Characters");
            CharactersScreen screen = Characters();
            // Dropping 1007 on slot 1 swaps the team's Bubblet out to the grid, so all three
            // materials are free.
            Play.DragUnit(Grid(screen, 1007), Slot(screen, 1));
            evolve = EvolveFromUnitScreen(0);
            Play.Click(evolve.gameObject, "Evolve");
            // With 500 coins the coins popup shows and the animation never starts.
            Assert.True(Play.Page("NomoreCoinsPopup").activeInHierarchy);
            Assert.False(animScript_Evolve.animating);

            // Coins are set directly in GlobalVals, and the same evolve screen is used again.
            GlobalVals.CoinsFound = 1000;
            Play.Click(evolve.gameObject, "Evolve");
            Play.Until(() => !animScript_Evolve.animating, "the evolve animation", 20);
            // Unit 2 becomes unit 3, the three Bubblets are gone, and 1007 (unit 21) has taken
            // slot 1.
            Assert.Equal(new[] { 3, 6, 11, 16, 21 }, SavedUnits());
            Play.NoErrors();
        }

        // ---- 13. Sell ----

        [Fact]
        public void SellingFromTheUnitScreenAndTheUnitsListPaysTheMonstersValue() => Sandbox.Run(Sell);

        static void Sell()
        {
            // The team is 1000 to 1004, and the grid holds 1005 (unit 4), 1006 (unit 9) and 1007
            // (unit 14).
            Home(0, 0, new[] { 1, 6, 11, 16, 21, 4, 9, 14 });
            Menu("Characters");
            UnitScreen unit = OpenUnit(Grid(Characters(), 1005));
            Play.Click(unit.m_sell);
            SellMonsterPopup popup = unit.sellMonsterPopup;
            // The first sale shows the popup with its prompt-hide option and a price of 100.
            Assert.True(popup.gameObject.activeSelf && popup.promptHide.activeSelf);
            Assert.Equal("100", popup.coinsCount.text);
            Play.Click(popup.promptHide.GetComponent<Button>());
            Play.Click(popup.gameObject, "Yes");
            // Coins are 0 + 100.
            Assert.Equal(100, GlobalVals.CoinsFound);
            Assert.Equal(new[] { 1, 6, 11, 16, 21, 9, 14 }, SavedUnits());

            // asked never again: the next sale goes straight through
            unit = OpenUnit(Grid(Characters(), 1006));
            Play.Click(unit.m_sell);
            // After the prompt was hidden, sell neither shows the popup nor needs Yes.
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(new[] { 1, 6, 11, 16, 21, 14 }, SavedUnits());

            // a team member sold leaves the team
            unit = OpenUnit(Slot(Characters(), 4));
            Play.Click(unit.m_sell);
            // Selling team slot 4 (1004) empties that slot.
            Assert.Equal("1000|1001|1002|1003|-1|", SavedTeam());

            // the units list in sell mode
            GameObject manage = Menu("Manage");
            Play.Click(manage, "Sell");
            ms_vu_unitButton member = Listed(1000);
            // In sell mode a team member is marked as in use.
            Assert.True(member.UIOBJ_inUse.activeSelf);
            Play.Click(Listed(1007).button);
            Yes();
            Play.Saved().GetProperty("Coins", out int coins);
            // The coins go from 100 to 400 over the three sales after the first.
            Assert.Equal(400, coins);
            Assert.Equal(new[] { 1, 6, 11, 16 }, SavedUnits());

            // the leader sold: the first unit leads, and leaves its own slot
            Menu("Characters");
            Play.Click(OpenUnit(Slot(Characters(), 0)).m_sell);
            CharactersScreen screen = Characters();
            // The new leader 1001 leaves slot 1 empty. Slot 4 is still empty from the earlier
            // sale.
            Assert.Equal(new int?[] { 1001, null, 1002, 1003, null }, Enumerable.Range(0, 5).Select(i => Slot(screen, i).unit?.inventoryID));
            // Team health drops from 300 with the leader gone.
            Assert.Equal("180", screen.Attributes[0].valueText.text);
            Play.Click(Menu("Manage"), "Team");
            Play.Wait(0.1f);
            // The leader skill shown is the new leader's.
            Assert.Equal("E-Break", Play.Page("TeamEdit").GetComponent<menScript_TeamEdit>().leaderSkill_name.text);
            Play.NoErrors();
        }

        // ---- 14. Summon ----

        static void Summon(int option)
        {
            // Picks summon option n on the Summon page and confirms it.
            Play.Click(Play.Page("Summon"), "Option" + option);
            Yes();
        }

        [Fact]
        public void SummoningGivesAMonsterForDiamondsOrOffersMoreDiamondsOrSpace() => Sandbox.Run(SummonJob);

        static void SummonJob()
        {
            // There is one monster, two diamonds and room for two, so the first summon fills the
            // inventory.
            Home(0, 2, new[] { 1 }, user => user.AddProperty("MaxInventorySize", 2));
            Menu("Summon");
            Summon(0);
            Play.Until(() => Play.Page("UnitName").activeInHierarchy, "the summoned unit");
            monsterUnit summoned = UnitManager.inventoryUnits.Last();
            Assert.Equal(Class.Special, summoned.Class);
            Play.Until(() => Play.Page("UnitName").GetComponent<UnitScreen>().UnitNameText.text == summoned.Name, "the summoned unit's name");
            User saved = Play.Saved();
            saved.GetProperty("Diamonds", out int diamonds);
            // Diamonds go from 2 to 1, and the summoned unit is saved second, after unit 1.
            Assert.Equal((1, summoned.unitID), (diamonds, SavedUnits(saved)[1]));

            // the inventory is full: the increase inventory page is offered
            Menu("Summon");
            Summon(0);
            // With two of two slots taken, the confirmation asks about a full inventory.
            Play.Until(() => menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf, "the inventory full popup");
            Yes();
            Assert.True(Play.Page("IncreaseInventory").activeInHierarchy);
            // Accepting opens the increase inventory page, and no diamond is spent.
            Assert.Equal(1, GlobalVals.Diamonds);

            // too few diamonds
            Menu("Summon");
            Play.Click(Play.Page("Summon"), "Option1");
            // With one diamond left, option 1 shows the gems popup without any confirmation.
            Assert.True(Play.Page("NomoregemsPopup").activeInHierarchy);
            Assert.False(menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf);
            Play.NoErrors();
        }

        [Fact]
        public void EachSummonChoiceGivesAMonsterOfItsClass() => Sandbox.Run(SummonPools);

        static void SummonPools()
        {
            Home(0, 100, new[] { 1 });
            Func<monsterUnit, bool>[] pools =
            {
                unit => unit.Class == Class.Special && unit.evolveStage == 1,
                unit => unit.Class == Class.Powerful,
                unit => unit.Class == Class.Elite,
                unit => unit.Class == Class.Epic,
                unit => unit.Class == Class.Legendary,
                unit => unit.Class == Class.Godlike,
            };
            int diamonds = 100;
            for (int option = 0; option < pools.Length; option++)
            {
                Menu("Summon");
                // Each option's cost is read from its msSummoningChoice before summoning, so the
                // running diamond total can be checked after each one.
                int cost = Play.Page("Summon").transform.Find("Option" + option).GetComponent<msSummoningChoice>().Cost;
                Summon(option);
                Play.Until(() => Play.Page("UnitName").activeInHierarchy, "the summoned unit");
                diamonds -= cost;
                // The newest inventory unit must match the option's class, and option 0 also
                // requires evolve stage 1.
                Assert.True(pools[option](UnitManager.inventoryUnits.Last()), "option " + option + " gave " + UnitManager.inventoryUnits.Last().Name);
                Assert.Equal(diamonds, GlobalVals.Diamonds);
            }
            // One starting monster plus six summons gives 7 units.
            Assert.Equal(7, SavedUnits().Length);
            Play.NoErrors();
        }

        // ---- 15. Increase inventory ----

        [Fact]
        public void ADiamondBuysFiveMoreInventorySlotsOrUnitCapacity() => Sandbox.Run(Increase);

        static void Increase()
        {
            // A size of 1 with one monster makes the very first summon hit a full inventory.
            Home(0, 3, new[] { 1 }, user => user.AddProperty("MaxInventorySize", 1));
            Menu("Summon");
            Summon(0);
            Play.Until(() => menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf, "the inventory full popup");
            Yes();
            GameObject page = Play.Page("IncreaseInventory");
            Assert.Equal("CURRENT CAPACITY: 1", page.GetComponent<IncreaseInventoryScreen>().currentCapacity.text);
            Play.Click(page, "Expand");
            Yes();
            User saved = Play.Saved();
            saved.GetProperty("MaxInventorySize", out int size);
            saved.GetProperty("Diamonds", out int diamonds);
            // Expand adds five slots (1 to 6) for one diamond (3 to 2).
            Assert.Equal((6, 2), (size, diamonds));
            // After expanding, the game returns to the Summon page.
            Assert.True(Play.Page("Summon").activeInHierarchy);

            // now there is room for a summoned monster
            Summon(0);
            Play.Until(() => Play.Page("UnitName").activeInHierarchy, "the summoned unit");
            // Two units now, and the summon spent a diamond, leaving 1.
            Assert.Equal(2, SavedUnits().Length);

            // the shop's unit capacity
            GameObject shop = Menu("Shop");
            Play.Click(shop, "UnitCapacity");
            Play.Click(shop, "UnitCapacityPopup/Buy");
            Play.Saved().GetProperty("UnitCapacity", out int capacity);
            // The last diamond buys unit capacity 20 and the shop popup closes.
            Assert.Equal((20, 0, false), (capacity, GlobalVals.Diamonds, shop.transform.Find("UnitCapacityPopup").gameObject.activeSelf));

            // without diamonds the diamonds store opens
            Menu("Summon");
            GlobalVals.Diamonds = 1; // one summon's worth, to be shown the full inventory again
            UnitManager.MaxInventorySize = 2;
            Summon(0);
            Play.Until(() => menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf, "the inventory full popup");
            Yes();
            // Diamonds drop to zero only after the full-inventory popup, so Expand cannot be paid
            // for.
            GlobalVals.Diamonds = 0;
            Play.Click(page, "Expand");
            Yes();
            Assert.True(Play.Page("BuyGems").activeInHierarchy);
            // The failed expand leaves MaxInventorySize at 2 and opens the diamond store instead.
            Assert.Equal(2, UnitManager.MaxInventorySize);
            Play.NoErrors();
        }
    }
}
