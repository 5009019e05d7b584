/*
 * Keeps the player's save data in one static User and moves values between it and the game's
 * global state. On Start it creates a new User and waits while ServerManager.WaitForLog is true.
 * If no save file exists it seeds defaults (FirstLogin); otherwise it loads the file and copies
 * its properties into GlobalVals, MastersManager and the campaign (NormalLogin). UpdateUserProfile
 * works the other way: it writes the current game values into the User, then UpdateUserStats saves
 * them to disk and, in the MainMenu scene, uploads them. A downloaded save goes through
 * SetSaveFile, whose callback reapplies it only when a login has already completed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class DatabaseManager : MonoBehaviour
{
    /// <summary>
    /// Key used for every save, load, existence check and upload, so all of them refer to the same
    /// stored file.
    /// </summary>
    public const string m_saveFileName = "DATA_SAVE_";
    /// <summary>
    /// Assigned in Awake; the static callbacks OnSaveFinish and OnLoginCompleted's caller rely on
    /// it to call instance methods and start coroutines, so it must be set before a download
    /// finishes.
    /// </summary>
    public static DatabaseManager self;

    /// <summary>
    /// Null until OnUserLogin assigns a new User; every property read and write in this class goes
    /// through it.
    /// </summary>
    public static User currentUser;
    /// <summary>
    /// Set to true only in OnLoginCompleted, after units are loaded; OnSaveFinish checks it to
    /// decide whether a downloaded save must be applied to the running game.
    /// </summary>
    static bool m_userAuthenticated;

    /// <summary>
    /// FirstLogin seeds one false flag per number below this, with keys built by GetPrefsPromp,
    /// e.g. "PromptID_0" up to "PromptID_11".
    /// </summary>
    public static int PrefsPrompNumbers = 12;
    public static string PrefsPromp = "PromptID_";

    void Awake()
    {
        self = this;
    }

    /// <summary>
    /// Unity runs Start as a coroutine, so the whole login sequence, including its waits, runs
    /// across frames from here.
    /// </summary>
    IEnumerator Start()
    {
        yield return OnUserLogin();
    }

    /// <summary>
    /// Stored as the "ChosenLeader" property of currentUser, so both accessors read and write the
    /// save data directly and need currentUser to be set.
    /// </summary>
    public static int ChosenLeader
    {
        get
        {
            int leaderID = 0;
            currentUser.GetProperty("ChosenLeader", out leaderID);
            return leaderID;
        }
        set
        {
            currentUser.AddProperty("ChosenLeader", value); 
        }
    }

    public static bool UserAuthenticated
    {
        get
        {
            return m_userAuthenticated;
        }
    }

    /// <summary>
    /// Compares the stored ChosenLeader with MasterID.NONE on each read.
    /// </summary>
    public static bool HeroAssigned
    {
        get
        {
            return ChosenLeader != (int)Enums.MasterID.NONE;
        }
    }

    /// <summary>
    /// Writes the current leader, earned masters, currencies, level, stamina refills, inventory
    /// size, first team unit, campaign progress and owned unit stats into currentUser, then saves.
    /// MastersManager.Instance.currentMaster must be set, because its iD is read first.
    /// </summary>
    public void UpdateUserProfile()
    {
        currentUser.AddProperty("Leader", MastersManager.Instance.currentMaster.iD);

        // Masters
        string mastersStr = string.Empty;
        // Each earned ID is written followed by '|', e.g. {3, 7} becomes "3|7|"; NormalLogin
        // depends on that trailing separator when it parses the string back.
        foreach (int iD in MastersManager.SaveData_EarnedMasters)
        {
            mastersStr += iD + "|";
        }
        currentUser.AddProperty("SaveData_EarnedMasters", mastersStr);
        // ~Masters

        currentUser.AddProperty("UnitCapacity", GlobalVals.UnitCapacity);
        currentUser.AddProperty("ExpEarned", GlobalVals.ExpEarned);
        currentUser.AddProperty("Diamonds", GlobalVals.Diamonds);
        currentUser.AddProperty("Coins", GlobalVals.CoinsFound);
        currentUser.AddProperty("Level", GlobalVals.Level);
        currentUser.AddProperty("StamFills", GlobalVals.StaminaRefills);
        currentUser.AddProperty("MaxInventorySize", UnitManager.MaxInventorySize);

        // The first team unit is stored only when slot 0 holds a unit; otherwise the previously
        // saved "FirstTeamMonster" stays.
        if (UnitManager.units_Current.Length > 0 && UnitManager.units_Current[0] != null)
        {
            currentUser.AddProperty("FirstTeamMonster", UnitManager.units_Current[(int)Enums.TeamPosition.POS_1].unitID);
        }
        // Save campaign
        if (ms_BattleData.Instance.chaptersUnlockedNetwork != string.Empty)
            currentUser.AddProperty("chaptersUnlockedNetwork", ms_BattleData.Instance.chaptersUnlockedNetwork);
        // Each campaign string is written only when it is non-empty, so an empty value in
        // ms_BattleData leaves the earlier saved value untouched.
        if (ms_BattleData.Instance.missionsProgressCompletedNetwork != string.Empty)
            currentUser.AddProperty("missionsProgressCompletedNetwork", ms_BattleData.Instance.missionsProgressCompletedNetwork);
        if (ms_BattleData.Instance.missionsProgressAvailableNetwork != string.Empty)
            currentUser.AddProperty("missionsProgressAvailableNetwork", ms_BattleData.Instance.missionsProgressAvailableNetwork);

        // Saving member's data modifications
        List<Inventory> allInventoryUnits = currentUser.InventoryList;
        // Each inventory entry is matched to an owned unit by inventoryID and gets that unit's
        // cost, attack, hit points, level and experience; entries with no match keep their earlier
        // values.
        foreach (Inventory inventoryUnit in allInventoryUnits)
        {
            monsterUnit updatedInventoryUnit = UnitManager.unitData_OwnedUnits.Find(unit => unit.inventoryID == inventoryUnit.ID);
            if (updatedInventoryUnit != null)
            {
                inventoryUnit.AddProperty("Cost", updatedInventoryUnit.Cost);
                inventoryUnit.AddProperty("atk_points", updatedInventoryUnit.atk_points);
                inventoryUnit.AddProperty("hit_points", updatedInventoryUnit.hit_points);
                inventoryUnit.AddProperty("Level", updatedInventoryUnit.Level);
                inventoryUnit.AddProperty("Experience", updatedInventoryUnit.Experience);
            }
        }

        // Saving comes last, so the file receives every property written above.
        UpdateUserStats();
    }
    /// <summary>
    /// Updates the user stats the file in the Data folder in the disk, then call the func to upload to the clowd
    /// </summary>
    public void UpdateUserStats()
    {
        // The local file is always written; the upload only happens in the MainMenu scene, so
        // saves made elsewhere reach the server on a later call made from there.
        currentUser.Save(m_saveFileName);
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu")
            return;

        OnUploadFile();
    }
    /// <summary>
    /// Uploads the file to the server, byte array and file to him
    /// </summary>
    public static void OnUploadFile()
    {
        // Sends the bytes read back through GetSaveFile, i.e. the last saved file rather than
        // unsaved changes in currentUser.
        ServerManager.UploadFile(currentUser.GetSaveFile(m_saveFileName), m_saveFileName);
    }
    /// <summary>
    /// Loads save file in the movile device or PC
    /// </summary>
    public void LoadUserStats()
    {
        currentUser.Load(m_saveFileName);
    }
    /// <summary>
    /// Func called when the File was downloaded from the cloud
    /// </summary>
    /// <param name="data"></param>
    public static void OnSaveFileDownloaded(byte[] data)
    {
        // On a null or empty download only WaitForLog is cleared, so OnUserLogin stops waiting and
        // goes on with whatever file is stored locally, or with a first login. On real data the
        // flag is cleared later, in OnSaveFinish.
        if (data == null || data.Length <= 0)
        {
            ServerManager.WaitForLog = false;
        }
        else
        {
            currentUser.SetSaveFile(m_saveFileName, data, OnSaveFinish);
        }
    }
    /// <summary>
    /// Action called when the system finish to verify all the atributtes are there
    /// </summary>
    static void OnSaveFinish()
    {
        // When a login already finished, the downloaded values are copied into the game again and
        // OnLoginCompleted reruns with inventory loading. If no login has finished yet, clearing
        // WaitForLog below lets the waiting OnUserLogin continue.
        if (m_userAuthenticated)
        {
            self.NormalLogin();
            self.StartCoroutine(self.OnLoginCompleted(true));
        }
        ServerManager.WaitForLog = false;
    }

    /// <summary>
    /// Builds a prompt key by appending the number, e.g. 4 gives "PromptID_4".
    /// </summary>
    public static string GetPrefsPromp(int id)
    {
        return PrefsPromp + id;
    }
    /// <summary>
    /// Seting first atributtes when the player try to login in new device or player the game for first time
    /// </summary>
    void FirstLogin()
    {
        // Defaults for a new player or a reset save. The team is stored as five -1 slots, which
        // LoadNormalSaveFile treats as an empty team.
        ChosenLeader = (int)Enums.MasterID.NONE; 
        currentUser.AddProperty("SaveData_CurrentTeam", "-1|-1|-1|-1|-1|");
        // The reward date is one day ahead of the server time; the two timestamps use the
        // round-trip "o" format.
        currentUser.AddProperty("RewardDate", ServerCommunication.CurrentDateTime.AddDays(1).ToLongDateString());
        currentUser.AddProperty("DaysLogged", 1);
        currentUser.AddProperty("LastStaminaUpdateTime", ServerCommunication.CurrentDateTime.ToString("o"));
        currentUser.AddProperty("NextDiamondDateTime", ServerCommunication.CurrentDateTime.ToString("o"));
        currentUser.AddProperty("ExpEarned", 0);
        currentUser.AddProperty("Diamonds", 0);
        currentUser.AddProperty("Level", 1);
        currentUser.AddProperty("Coins", 0);
        currentUser.AddProperty("StamFills", 0);
        currentUser.AddProperty("UnitCapacity", 15);
        currentUser.AddProperty("MaxInventorySize", UnitManager.MaxInventorySize);
        currentUser.AddProperty("FirstTeamMonster", (int)Enums.MonsterID.NONE);
        currentUser.AddProperty("StamFills", 0);
        currentUser.AddProperty("Music.Volume", 1);
        currentUser.AddProperty("ChosenLeader", 0);
        currentUser.AddProperty("Social.FB.Login", false);
        currentUser.AddProperty("Social.FB.Share", false);

        currentUser.AddProperty(ConversationManager.TutorialPrefs, false);

        // One false flag is added per tutorial, keyed by its PrefsName.
        foreach (Tutorial tut in ConversationManager.Instance.GetTutorials)
        {
            currentUser.AddProperty(tut.PrefsName, false);
        }

        currentUser.AddProperty(UnitScreen.SellPopUpID, false);

        for (int i = 0; i < PrefsPrompNumbers; ++i)
        {
            currentUser.AddProperty(GetPrefsPromp(i), false);
        }

        string mastersStr = string.Empty;
        // Earned masters are written in the same "id|" format that UpdateUserProfile uses.
        foreach (int iD in MastersManager.SaveData_EarnedMasters)
        {
            mastersStr += iD + "|";
        }
        currentUser.AddProperty("SaveData_EarnedMasters", mastersStr);

        // STARTING MISSIONS
        ms_BattleData.SetupFirstMissions();
        // ~STARTING MISSIONS
    }
    /// <summary>
    /// Getting all save file atributtes
    /// </summary>
    void NormalLogin()
    {
        // Copies the saved values into the global fields through out parameters; this is the
        // reverse of the writes in UpdateUserProfile.
        currentUser.GetProperty("ExpEarned", out GlobalVals.ExpEarned);
        currentUser.GetProperty("Diamonds", out GlobalVals.Diamonds);
        currentUser.GetProperty("Level", out GlobalVals.Level);
        currentUser.GetProperty("Coins", out GlobalVals.CoinsFound);
        currentUser.GetProperty("StamFills", out GlobalVals.StaminaRefills);
        currentUser.GetProperty("UnitCapacity", out GlobalVals.UnitCapacity);
        currentUser.GetProperty("MaxInventorySize", out UnitManager.MaxInventorySize);
        int leader = 0;

        // A save without "Leader" gets one set to MasterID.NONE, while the lookup below still uses
        // leader = 0.
        if (!currentUser.ContainsProperty("Leader"))
        {
            currentUser.AddProperty("Leader", (int)Enums.MasterID.NONE);
        }
        else
        {
            currentUser.GetProperty("Leader", out leader);
        }

        // MastersDataBase must contain a master with this ID, because the result is used directly
        // on the next line.
        MastersManager.Instance.currentMaster = MastersManager.Instance.MastersDataBase.Find(x => x.iD == leader);
        MastersManager.Instance.currentMasterImageLogo.sprite = MastersManager.Instance.currentMaster.MenuIcon;

        // Masters
        string mastersString = string.Empty;
        currentUser.GetProperty("SaveData_EarnedMasters", out mastersString);
        // Splitting "3|7|" gives "3", "7" and an empty string, and removing the last item drops
        // that empty piece; an empty string leaves nothing to parse. IDs already in the list are
        // skipped, so reloading adds no duplicates.
        List<string> masterIds = mastersString.Split('|').ToList();
        masterIds.RemoveAt(masterIds.Count - 1);
        foreach (string iD in masterIds)
        {
            if (!MastersManager.SaveData_EarnedMasters.Contains(int.Parse(iD)))
                MastersManager.SaveData_EarnedMasters.Add(int.Parse(iD));
        }
        // ~Masters

        bool tutorialFinished = false;
        currentUser.GetProperty(ConversationManager.TutorialPrefs, out tutorialFinished);
        // Once the tutorial is finished the saved campaign is rebuilt; otherwise the first
        // missions are set up again.
        if (tutorialFinished)
        {
            ms_BattleData.UpdateCampaign(true);
        }
        else
        {
            ms_BattleData.SetupFirstMissions();
        }
    }
    /// <summary>
    /// Function called when user try to login in the device
    /// </summary>
    IEnumerator OnUserLogin()
    {
        // A fresh User replaces any earlier one, and the file check waits until a pending server
        // download has cleared WaitForLog.
        currentUser = new User();
        while (ServerManager.WaitForLog)
        {
            yield return null;
        }

        if (!currentUser.isSaveFileExists(m_saveFileName))
        {
            FirstLogin();
            yield return OnLoginCompleted(false);
        }
        else
        {
            yield return LoadNormalSaveFile();
        }
    }
    /// <summary>
    /// Load save file for return player
    /// </summary>
    IEnumerator LoadNormalSaveFile()
    {
        LoadUserStats();
        // The default equals the empty-team marker. A save missing "SaveData_CurrentTeam", or
        // holding only -1 slots, is reset through FirstLogin and completes without loading
        // inventory.
        string currentTeam = "-1|-1|-1|-1|-1|";
        currentUser.GetProperty("SaveData_CurrentTeam", out currentTeam);
        if (!currentUser.ContainsProperty("SaveData_CurrentTeam") || currentTeam == "-1|-1|-1|-1|-1|")
        {
            Debug.LogError("Reseting Save file for corrupted file");
            FirstLogin();
            yield return OnLoginCompleted(false);
        }
        else
        {
            NormalLogin();
            yield return OnLoginCompleted(true);
        }
    }
    /// <summary>
    /// Function called when finish to verify the atributtes of the user
    /// </summary>
    /// <param name="loadInventory">Load Inventory (monsters)</param>
    IEnumerator OnLoginCompleted(bool loadInventory)
    {
        // Waits for UnitManager to finish loading units before marking the user authenticated, so
        // inventory loading and unit lookups below have data.
        while (!UnitManager.Instance.m_unitsLoaded)
        {
            yield return null;
        }

        m_userAuthenticated = true;
        if (loadInventory)
        {
            UnitManager.Instance.LoadInventory();
            if (ConversationManager.TutorialCompleted)
            {
                // Collects the current master's menu icon plus the avatar and portrait names of
                // each inventory unit and of up to two evolution steps. CheckAssets can then fetch
                // them before the main menu opens, and the logo sprite is set again once loading
                // ends.
                List<string> listOfNames = new List<string>();
                listOfNames.Add(MastersManager.Instance.currentMaster.menuIconName);
                for (int i = 0; i < UnitManager.inventoryUnits.Count; ++i)
                {
                    listOfNames.Add(UnitManager.inventoryUnits[i].avatar_name);
                    listOfNames.Add(UnitManager.inventoryUnits[i].portrait_name);

                    monsterUnit evolveUnit = UnitManager.Instance.AllUnits.Find(unit => unit.unitID == UnitManager.inventoryUnits[i].evolveID);
                    if (evolveUnit != null)
                    {
                        listOfNames.Add(evolveUnit.portrait_name);
                        listOfNames.Add(evolveUnit.avatar_name);

                        monsterUnit evolveEvolveUnit = UnitManager.Instance.AllUnits.Find(unit => unit.unitID == evolveUnit.evolveID);
                        if (evolveEvolveUnit != null)
                        {
                            listOfNames.Add(evolveEvolveUnit.portrait_name);
                            listOfNames.Add(evolveEvolveUnit.avatar_name);
                        }
                    }
                }
                LoadAssetBundles.Instance.CheckAssets(listOfNames.ToArray());
                while (LoadAssetBundles.Instance.isSearchingSprites)
                {
                    yield return null;
                }
                MastersManager.Instance.currentMasterImageLogo.sprite = MastersManager.Instance.currentMaster.MenuIcon;
            }
        }

        // The main menu is initialised at the end of every login path, with or without inventory.
        menScript_mainMenu.self.init();
    }
}
