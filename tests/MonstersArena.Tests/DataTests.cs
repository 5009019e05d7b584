/*
 * Checks the game's shipped tables and its save format through the game's own code. CSVMap reads
 * raw tables, and a MainMenu scene built with LoadAssetBundles, UnitManager, MastersManager and
 * ms_BattleData fills the static instances that the assertions then read. Each test body runs
 * inside Sandbox.Run, and the bodies that read UnitManager.Instance or MastersManager.Instance
 * call LoadManagers first so those instances exist. The missions test repeats the menu's and the
 * battle's rules for picking enemies, so a table edit that leaves a mission with no eligible
 * monster fails here. The last test writes a User save, reads it back and loads a copy handed over
 * as a save file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The shipped tables, read by the game's own loaders, and the promises the game rests on.</summary>
    public class DataTests
    {
        /// <summary>
        /// Reads a table by name with CSVMap for the given row type and drops the final entry of
        /// the list, so the counts and indexes below cover only the rows before it. An empty list
        /// would make RemoveAt(-1) throw.
        /// </summary>
        static ArrayList Table(Type type, string name)
        {
            ArrayList rows = new CSVMap(type).loadCsvFromFile(name);
            rows.RemoveAt(rows.Count - 1);
            return rows;
        }

        /// <summary>Loads the tables the way the MainMenu managers do, failing on any logged error.</summary>
        static void LoadManagers()
        {
            List<string> errors = new List<string>();
            // Subscribed before the scene loads so that errors logged during the managers'
            // start-up are caught. Warnings and plain logs are not collected.
            Application.logMessageReceived += (message, trace, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                    errors.Add(message);
            };
            // Points saves at a folder from Sandbox.NewFolder, so anything the managers write
            // while loading stays in that folder.
            Application.persistentDataPath = Sandbox.NewFolder();
            Engine.RegisterScene("MainMenu", () =>
            {
                GameObject managers = new GameObject("Managers");
                managers.AddComponent<LoadAssetBundles>();
                managers.AddComponent<UnitManager>();
                managers.AddComponent<MastersManager>();
                managers.AddComponent<ms_BattleData>();
            });
            SceneManager.LoadScene("MainMenu");
            // Two steps of 0.1 s run the scene's start-up before the error list is checked. The
            // assertion fails, showing the messages, if any error or exception was logged.
            Engine.Step(0.1f);
            Engine.Step(0.1f);
            Assert.Empty(errors);
        }

        [Fact]
        public void TablesLoadThroughTheirCallers() => Sandbox.Run(TablesLoad);

        static void TablesLoad()
        {
            LoadManagers();

            List<monsterUnit> units = UnitManager.Instance.AllUnits;
            Assert.All(units, unit => Assert.NotNull(unit.Skill));
            Assert.All(units, unit => Assert.Equal(2, unit.encounterLevel.Length));
            foreach (gemType type in new[] { gemType.water, gemType.earth, gemType.darkness, gemType.fire, gemType.light })
                Assert.Contains(units, unit => unit.Type == type);

            Assert.All(MastersManager.Instance.MastersDataBase, master => Assert.NotNull(master.MSkill));
            Assert.NotNull(ms_BattleData.BattleDataTutorial1);
            Assert.NotNull(ms_BattleData.BattleDataTutorial2);
            // At least five rows must remain after Table drops the last one, matching the five
            // days the daily rewards page shows.
            Assert.True(Table(typeof(dailyRewardData), "dailyRewards").Count >= 5);
        }

        [Fact]
        public void EveryMasterTypeHasFreeMastersAndAStarter() => Sandbox.Run(FreeMastersAndStarters);

        static void FreeMastersAndStarters()
        {
            LoadManagers();

            List<Master> free = MastersManager.Instance.GetFreeMasters();
            foreach (Enums.MasterType type in Enum.GetValues(typeof(Enums.MasterType)))
            {
                Assert.Contains(free, master => master.masterType == type && master.masterSex == Enums.MasterSex.MALE);
                Assert.Contains(free, master => master.masterType == type && master.masterSex == Enums.MasterSex.FEMALE);
                // SelectMasterScreen.ChooseMasterSex picks the starter this way
                Assert.Contains(UnitManager.Instance.AllUnits, monster => monster.Type.ToString().ToLower() == type.ToString().ToLower() && monster.hit_points > 40);
            }
            // At least one master must have a coin price and one a diamond price, the two
            // currencies MasterTests buys with.
            Assert.Contains(MastersManager.Instance.MastersDataBase, master => master.priceCoins > 0);
            Assert.Contains(MastersManager.Instance.MastersDataBase, master => master.priceDiamonds > 0);
        }

        [Fact]
        public void EveryMissionHasEnemiesAndBosses() => Sandbox.Run(MissionsHaveEnemies);

        static void MissionsHaveEnemies()
        {
            LoadManagers();
            List<monsterUnit> units = UnitManager.Instance.AllUnits;

            foreach (string file in new[] { "battleFormat_MainMissions", "battleFormat_SideMissions", "TutorialFormat_Missions" })
            {
                ArrayList missions = Table(typeof(battleData), file);
                for (int i = 0; i < missions.Count; i++)
                {
                    battleData mission = (battleData)missions[i];
                    // Rows must be numbered from 0 without gaps, because the row index is compared
                    // with missionID: the fourth row of a file must carry missionID 3.
                    Assert.Equal(i, mission.missionID);
                    int[] range = GlobalVals.stringArrToIntArr(mission.levelRange);
                    foreach (string typeName in mission.TypeStrongWeak)
                    {
                        // Enum.Parse throws on a name that is not a gemType, which fails the test.
                        gemType type = (gemType)Enum.Parse(typeof(gemType), typeName);
                        // A tutorial mission matches a unit when the missionID itself lies within
                        // the unit's encounterLevel pair. Other missions need the unit's pair to
                        // cover the whole level range, so levelRange 3..5 is met by a unit with
                        // encounterLevel 2..6 but not by one with 4..6.
                        if (file == "TutorialFormat_Missions")
                            // BattleManager.Start's tutorial rule
                            Assert.Contains(units, unit => unit.Type == type && mission.missionID >= unit.encounterLevel[0] && mission.missionID <= unit.encounterLevel[1]);
                        else
                            // menScript_mainMenu.ConfirmStartMission's rule
                            Assert.Contains(units, unit => unit.Type == type && range[0] >= unit.encounterLevel[0] && range[1] <= unit.encounterLevel[1]);
                    }
                    int[] bosses = GlobalVals.stringArrToIntArr(mission.bossID);
                    // The last entry of battleFormat, read as an int, sets the fewest boss IDs
                    // allowed: a format ending in 2 needs at least two. The failure message names
                    // the file and the row.
                    Assert.True(bosses.Length >= int.Parse(mission.battleFormat.Last()), file + " " + i);
                    Assert.All(bosses, id => Assert.Contains(units, unit => unit.unitID == id));
                    Assert.Equal(2, mission.difficultyMultiplier.Length);
                }
            }
        }

        [Fact]
        public void UserSaveRoundTrip() => Sandbox.Run(UserRoundTrip);

        static void UserRoundTrip()
        {
            // A fresh persistent folder keeps this save apart from other tests. User.Save and
            // isSaveFileExists below both use the name DATA_SAVE_.
            Application.persistentDataPath = Sandbox.NewFolder();
            User user = new User();
            user.AddProperty("Coins", 120);
            user.AddProperty("Music.Volume", 0.25f);
            user.AddProperty("Social.FB.Login", true);
            user.AddProperty("SaveData_CurrentTeam", "7|-1|-1|-1|-1|");
            Inventory unit = new Inventory { ID = 7, Name = "Aquapup:7", Quantity = 1 };
            unit.AddProperty("atk_points", 14.5f);
            user.AddInventory(unit);
            user.Save("DATA_SAVE_");

            User loaded = new User();
            Assert.True(loaded.isSaveFileExists("DATA_SAVE_"));
            loaded.Load("DATA_SAVE_");
            loaded.GetProperty("Coins", out int coins);
            loaded.GetProperty("Music.Volume", out float volume);
            loaded.GetProperty("Social.FB.Login", out bool login);
            loaded.GetProperty("SaveData_CurrentTeam", out string team);
            // Level was never added, and reading it yields 0, the default the tuple below expects.
            loaded.GetProperty("Level", out int level);
            Assert.Equal((120, 0.25f, true, "7|-1|-1|-1|-1|", 0), (coins, volume, login, team, level));
            loaded.InventoryList[0].GetProperty("atk_points", out float attack);
            Assert.Equal((7, 14.5f), (loaded.InventoryList[0].ID, attack));

            // an int kept by FirstLogin ("Music.Volume", 1) is read back as the float ms_Settings asks for
            loaded.AddProperty("Music.Volume", 1);
            loaded.GetProperty("Music.Volume", out volume);
            Assert.Equal(1f, volume);

            // the server's copy written back by SetSaveFile is loaded
            bool finished = false;
            User downloaded = new User();
            // The output of GetSaveFile is handed to a new User through SetSaveFile. The callback
            // must already have run when the asserts check it, because no engine step separates
            // them, and the coins then read 120.
            downloaded.SetSaveFile("DATA_SAVE_", user.GetSaveFile("DATA_SAVE_"), () => finished = true);
            downloaded.GetProperty("Coins", out coins);
            Assert.True(finished);
            Assert.Equal(120, coins);
        }
    }
}
