/*
 * Each test starts the game inside Sandbox.Run through Play, from one of four starting points: no
 * save, a veteran save built by Play.Veteran, a veteran save edited through User before the start,
 * or a save that exists only in a "server" subfolder. The tests then check the game's singletons
 * and static fields, and read the written save back through Play.Saved and User.GetProperty. All
 * but the corrupted-team test end with Play.NoErrors. That test instead expects Play.Errors to
 * hold exactly one message.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The first start, choosing a master, the returning player and the save.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartMakesANewSaveAndShowsTheMasterSelection() => Sandbox.Run(FirstStart);

        static void FirstStart()
        {
            Play.Start();
            // Play.Until polls the condition. The second argument only names what is being waited
            // for.
            Play.Until(() => Play.Page("SelectMastersScreen").activeInHierarchy, "the master selection");

            Assert.True(SelectMasterScreen.Instance.selectTypePanel.activeInHierarchy);
            Assert.NotEmpty(MastersManager.Instance.MastersDataBase);
            Assert.NotEmpty(UnitManager.Instance.AllUnits);
            Assert.True(ms_BattleData.AllMainMissions[0].isAvailable);
            Assert.False(DatabaseManager.HeroAssigned);
            // The save is read back right after the first start, so a fresh save already exists
            // with UnitCapacity at 15.
            Play.Saved().GetProperty("UnitCapacity", out int capacity);
            Assert.Equal(15, capacity);
            Play.NoErrors();
        }

        [Fact]
        public void ChoosingAMasterGivesTheFirstHeroAndStartsTheTutorial() => Sandbox.Run(ChooseMaster);

        static void ChooseMaster()
        {
            Play.Start();
            // The water button and female: true are both checked afterwards against
            // currentMaster's type and sex.
            Play.ChooseMaster(screen => screen.waterTypeButton, female: true);

            Master master = MastersManager.Instance.currentMaster;
            Assert.Equal((Enums.MasterType.WATER, Enums.MasterSex.FEMALE), (master.masterType, master.masterSex));
            monsterUnit hero = UnitManager.units_Current[0];
            Assert.Equal(gemType.water, hero.Type);
            // Only a lower bound is asserted for the hero's health, not an exact value.
            Assert.True(hero.hit_points > 40);
            Assert.Single(UnitManager.inventoryUnits);
            Assert.True(ConversationManager.Instance.GetTutorials[0].IsRunning);

            User saved = Play.Saved();
            saved.GetProperty("ChosenLeader", out int leader);
            saved.GetProperty("Leader", out int masterID);
            saved.GetProperty("SaveData_CurrentTeam", out string team);
            // ChosenLeader holds the hero's unit id and Leader the master's id. The team string
            // has five slots, each ended by '|', with -1 for an empty slot. Only the first slot
            // holds the hero's inventory id.
            Assert.Equal((hero.unitID, master.iD, hero.inventoryID + "|-1|-1|-1|-1|"), (leader, masterID, team));
            saved.InventoryList[0].GetProperty("unitID", out int unitID);
            Assert.Equal(hero.unitID, unitID);
            Play.NoErrors();
        }

        [Fact]
        public void AReturningPlayersSaveLoadsAndEveryChangeIsSavedAndUploaded() => Sandbox.Run(ReturningPlayer);

        static void ReturningPlayer()
        {
            // Play.Veteran's arguments are coins, diamonds, then monster unit ids, so 1234 and 7
            // return below as coins and diamonds, and units 1 and 6 form the team.
            Play.Start(Play.Veteran(1234, 7, 1, 6));
            Play.Until(() => ms_PageController.self.HomeScreen_Main.activeInHierarchy, "the home screen");

            // The level 2 comes from the veteran save, not from Play.Veteran's arguments.
            Assert.Equal((1234, 7, 2), (GlobalVals.CoinsFound, GlobalVals.Diamonds, GlobalVals.Level));
            Assert.Equal(3, MastersManager.Instance.currentMaster.iD);
            Assert.Contains(3, MastersManager.SaveData_EarnedMasters);
            Assert.Equal((1, 6), (UnitManager.units_Current[0].unitID, UnitManager.units_Current[1].unitID));
            Assert.Equal(20f, UnitManager.units_Current[0].atk_points);
            Assert.Equal(2, UnitManager.inventoryUnits.Count);
            Assert.True(ms_BattleData.AllMainMissions[0].isAvailable);
            Assert.False(ms_BattleData.AllMainMissions[1].isAvailable);

            // Raising coins by 100 and calling UpdateUserProfile must write the save: 1234 + 100 =
            // 1334 is read back.
            GlobalVals.CoinsFound += 100;
            DatabaseManager.self.UpdateUserProfile();
            Play.Saved().GetProperty("Coins", out int coins);
            Play.Saved().GetProperty("SaveData_EarnedMasters", out string masters);
            // Earned masters are saved as ids joined by '|' with a trailing '|'.
            Assert.Equal((1334, "1|2|3|4|5|6|7|8|9|10|"), (coins, masters));
            string local = Path.Combine(Play.Folder, DatabaseManager.m_saveFileName);
            // The upload is checked by comparing the local save and the copy in the "server"
            // subfolder byte for byte.
            Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Path.Combine(Play.Folder, "server", DatabaseManager.m_saveFileName)));
            Play.NoErrors();
        }

        [Fact]
        public void ASaveWithAnEmptyTeamIsResetAsNew() => Sandbox.Run(CorruptedTeam);

        static void CorruptedTeam()
        {
            // The save Play.Veteran wrote is loaded by its bare file name, edited and written back
            // before the game starts on that folder.
            string folder = Play.Veteran(1234, 7, 1);
            User user = new User();
            user.Load(DatabaseManager.m_saveFileName);
            // All five team slots set to -1 leave the save with no team at all.
            user.AddProperty("SaveData_CurrentTeam", "-1|-1|-1|-1|-1|");
            user.Save(DatabaseManager.m_saveFileName);

            Play.Start(folder);
            Play.Until(() => Play.Page("SelectMastersScreen").activeInHierarchy, "the master selection");
            Assert.False(DatabaseManager.HeroAssigned);
            Assert.False(ConversationManager.TutorialCompleted);
            // Only this one logged message is expected, spelled exactly as the game logs it.
            Assert.Equal(new[] { "Reseting Save file for corrupted file" }, Play.Errors);
        }

        [Fact]
        public void ASaveOnTheServerIsDownloadedAtStart() => Sandbox.Run(ServerSave);

        static void ServerSave()
        {
            // The veteran folder serves only as the source of a save file. The new folder gets
            // nothing but the "server" copy.
            string saved = Path.Combine(Play.Veteran(4321, 2, 11), DatabaseManager.m_saveFileName);
            string folder = Sandbox.NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "server"));
            File.Copy(saved, Path.Combine(folder, "server", DatabaseManager.m_saveFileName));

            Play.Start(folder);
            Assert.Equal(4321, GlobalVals.CoinsFound);
            Assert.Equal(11, UnitManager.units_Current[0].unitID);
            // After the start the downloaded save has also been written to the local folder.
            Assert.True(File.Exists(Path.Combine(folder, DatabaseManager.m_saveFileName)));
            Play.NoErrors();
        }
    }
}
