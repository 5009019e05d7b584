/*
 * Loads the battle tables from CSV into static lists and keeps a ChapterMission progress record
 * for every main and side battle. It also syncs that progress with the current user's profile as
 * pipe-separated 0/1 strings. Awake stores the single instance that the static methods use to
 * reach the chapter buttons. SetupFirstMissions builds fresh progress with only the first main and
 * first side mission available, draws the buttons and starts SaveCampaignData.
 * UpdateCampaign(true) instead reads saved progress through SetupCampaign and GetCampaignProgress.
 * The static firstRun flag tells SetupCampaign to reuse the in-memory records instead of reloading
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ms_BattleData : MonoBehaviour {
    /// <summary>
    /// Set in Awake; SetupFirstMissions and UpdateCampaign dereference it, so the component must
    /// have woken before either is called.
    /// </summary>
    public static ms_BattleData Instance;
    public static battleData CurrentBattleData;

    /// <summary>
    /// Holds battleData rows as plain objects, so callers cast each element with as.
    /// LoadCampaignData replaces the list object, so references taken earlier keep pointing at the
    /// old rows.
    /// </summary>
    public static ArrayList battleData_AllMainBattles = new ArrayList();
    public static ArrayList battleData_AllSideBattles = new ArrayList();

    public static battleData BattleDataTutorial1;
    public static battleData BattleDataTutorial2;

    /// <summary>
    /// One record per battle row, in the same order as battleData_AllMainBattles; the saved flag
    /// strings are indexed by this order, main records first and side records after.
    /// </summary>
    public static List<ChapterMission> AllMainMissions = new List<ChapterMission>();
    public static List<ChapterMission> AllSideMissions = new List<ChapterMission>();

    /// <summary>
    /// Set from the chapter button counts in LoadCampaignData; ms_Missions.GetMissionChapterFormat
    /// divides by these, so they must be set before it runs.
    /// </summary>
    public static int NumberOfMainChapter = 0;
    public static int NumberOfSideChapter = 0;

    public List<Sprite> MissionBackgrounds = new List<Sprite>();
    public List<AudioClip> MissionBgm = new List<AudioClip>();

    public List<buttonChapter> campaignMainButtons;
    public List<buttonChapter> campaignSideButtons;

    /// <summary>
    /// Set by GetCampaignProgress to the tutorial-completed flag; while true, LoadCampaignData
    /// returns at once and keeps the current tables.
    /// </summary>
    public bool initialized = false;

    /// <summary>
    /// Copies of the last three progress strings written by SaveCampaignData or read by
    /// GetCampaignProgress.
    /// </summary>
    public string chaptersUnlockedNetwork;
    public string missionsProgressCompletedNetwork;
    public string missionsProgressAvailableNetwork;

    /// <summary>
    /// True from SetupFirstMissions until SetupCampaign finishes, so that the in-memory fresh
    /// records are drawn instead of saved ones.
    /// </summary>
    public static bool firstRun = false;

    public string reward = "1";

    // Use this for initialization
    void Awake () {
        Instance = this;
        CSVMap csvbd = new CSVMap(typeof(battleData));
        var tutorialBattles = csvbd.loadCsvFromFile("TutorialFormat_Missions");
        // Drops the last parsed row, as every CSV load here does. At least three rows are needed,
        // since indices 0 and 1 are read after the removal; an empty result makes RemoveAt(-1)
        // throw.
        tutorialBattles.RemoveAt(tutorialBattles.Count - 1);

        BattleDataTutorial1 = tutorialBattles[0] as battleData;
        BattleDataTutorial2 = tutorialBattles[1] as battleData;
    }

    public void LoadCampaignData () {
        if (initialized)
            return;

        // Emptying the mission records as well lets GetCampaignProgress rebuild them, because it
        // only creates records when a list is empty.
        battleData_AllSideBattles.Clear();
        battleData_AllMainBattles.Clear();
        AllMainMissions.Clear();
        AllSideMissions.Clear();

        CSVMap csvbd = new CSVMap(typeof(battleData));
        battleData_AllMainBattles = csvbd.loadCsvFromFile("battleFormat_MainMissions");
        battleData_AllMainBattles.RemoveAt(battleData_AllMainBattles.Count - 1);

        battleData_AllSideBattles = csvbd.loadCsvFromFile("battleFormat_SideMissions");
        battleData_AllSideBattles.RemoveAt(battleData_AllSideBattles.Count - 1);

        // Chapter counts come from the inspector-assigned button lists, not from the CSV rows.
        NumberOfMainChapter = campaignMainButtons.Count;
        NumberOfSideChapter = campaignSideButtons.Count;


        for (int t = 0; t < campaignMainButtons.Count; t++) {
            campaignMainButtons[t].Init();
        }

        for (int t = 0; t < campaignSideButtons.Count; t++) {
            campaignSideButtons[t].Init();
        }
    }

    /// <summary>
    /// Coroutine that serialises progress and pushes it to the profile. Each mission adds "1|" or
    /// "0|", all main missions first and then all side missions; for example, main complete flags
    /// true, false and one side false give "1|0|0|". GetCampaignProgress reads the strings back in
    /// that same order.
    /// </summary>
    public IEnumerator SaveCampaignData () {
        string chaptersUnlocked = string.Empty;
        string missionsProgressCompleted = string.Empty;
        string missionsProgressAvailable = string.Empty;

        foreach ( ChapterMission mission in AllMainMissions) {
            missionsProgressCompleted += (mission.isComplete == true ? 1 : 0) + "|";
        }

        foreach (ChapterMission mission in AllSideMissions) {
            missionsProgressCompleted += (mission.isComplete == true ? 1 : 0) + "|";
        }

        foreach (ChapterMission mission in AllMainMissions) {
            missionsProgressAvailable += (mission.isAvailable == true ? 1 : 0) + "|";
        }

        foreach (ChapterMission mission in AllSideMissions) {
            missionsProgressAvailable += (mission.isAvailable == true ? 1 : 0) + "|";
        }

        // Finds the highest chapter id so that chapters 1 through that id each get one unlocked
        // flag.
        int maxMainChapter = 0;
        for (int i = 0; i < AllMainMissions.Count; i++)
        {
            if (AllMainMissions[i].chapterId > maxMainChapter)
            { maxMainChapter = AllMainMissions[i].chapterId; }
        }

        int maxSideChapter = 0;
        for (int i = 0; i < AllSideMissions.Count; i++)
        {
            if (AllSideMissions[i].chapterId > maxSideChapter)
            { maxSideChapter = AllSideMissions[i].chapterId; }
        }

        // List.Find returns the first mission of chapter i, so its isAvailable stands for the
        // whole chapter. Every id from 1 to the maximum needs at least one mission, or Find yields
        // null. For main chapters whose first missions are available, available and not, this
        // gives "1|1|0|"; the side flags are appended to the same string.
        for (int i = 1; i <= maxMainChapter; i++)
        {
            if (AllMainMissions.Find((ChapterMission x) => { return x.chapterId == i; }).isAvailable)
            {
                chaptersUnlocked += 1 + "|";
            }
            else
            {
                chaptersUnlocked += 0 + "|";
            }
        }

        for (int i = 1; i <= maxSideChapter; i++)
        {
            if (AllSideMissions.Find((ChapterMission x) => { return x.chapterId == i; }).isAvailable)
            {
                chaptersUnlocked += 1 + "|";
            }
            else
            {
                chaptersUnlocked += 0 + "|";
            }
        }

        // Property keys must match those read in GetCampaignProgress.
        DatabaseManager.currentUser.AddProperty("missionsProgressCompletedNetwork", missionsProgressCompleted);
        DatabaseManager.currentUser.AddProperty("missionsProgressAvailableNetwork", missionsProgressAvailable);
        DatabaseManager.currentUser.AddProperty("chaptersUnlockedNetwork", chaptersUnlocked);

        chaptersUnlockedNetwork = chaptersUnlocked;
        missionsProgressCompletedNetwork = missionsProgressCompleted;
        missionsProgressAvailableNetwork = missionsProgressAvailable;

        // After SetupFirstMissions this redraws the buttons and clears firstRun through
        // SetupCampaign.
        if (ms_BattleData.firstRun == true) {
            SetupCampaign( false);
        }

        // Yields one frame, then waits for authentication before pushing the profile, so an
        // offline user keeps this coroutine waiting.
        yield return null;

        while (!DatabaseManager.UserAuthenticated) {
            yield return null;
        }

        DatabaseManager.self.UpdateUserProfile();
    }

    /// <summary>
    /// Makes the reset runnable from the component's context menu in the Unity inspector.
    /// </summary>
    [ContextMenu("ResetToFirstMission")]
    public void ResetToFirstMission () {
        SetupFirstMissions();
    }

    /// <summary>
    /// Builds fresh progress for every battle row with all flags false, then marks index 0 of each
    /// list available. Both tables must be non-empty. firstRun is set first so that SetupCampaign,
    /// reached from SaveCampaignData, uses these records. LoadCampaignData reloads nothing if
    /// initialized is already true.
    /// </summary>
    public static void SetupFirstMissions () {
        ms_BattleData.firstRun = true;

        ms_BattleData.Instance.LoadCampaignData();

        ms_BattleData.AllMainMissions.Clear();
        ms_BattleData.AllSideMissions.Clear();


        ChapterMission battle = null;
        for (int i = 0; i < ms_BattleData.battleData_AllMainBattles.Count; i++) {
            battle = new ChapterMission();
            battle.chapterId = (ms_BattleData.battleData_AllMainBattles[i] as battleData).ChapterID;
            battle.isAvailable = false;
            battle.isComplete = false;
            battle.missionId = (ms_BattleData.battleData_AllMainBattles[i] as battleData).missionID;
            ms_BattleData.AllMainMissions.Add(battle);
        }
        ms_BattleData.AllMainMissions[0].isAvailable = true;

        for (int i = 0; i < ms_BattleData.battleData_AllSideBattles.Count; i++)
        {
            battle = new ChapterMission();
            battle.chapterId = (ms_BattleData.battleData_AllSideBattles[i] as battleData).ChapterID;
            battle.isAvailable = false;
            battle.isComplete = false;
            battle.missionId = (ms_BattleData.battleData_AllSideBattles[i] as battleData).missionID;
            ms_BattleData.AllSideMissions.Add(battle);
        }
        ms_BattleData.AllSideMissions[0].isAvailable = true;

        for (int i = 0; i < AllMainMissions.Count; i++) {
            // Buttons are matched by label text equal to the chapter id, so chapter 2 needs a
            // button labelled "2"; with no match, Find returns null.
            var mainButton = ms_BattleData.Instance.campaignMainButtons.Find((buttonChapter btn) => { return btn.labelNumber.text == AllMainMissions[i].chapterId.ToString(); });
            
            mainButton.InitButton(AllMainMissions[i].chapterId);

            if (AllMainMissions[i].isAvailable) {
                mainButton.icon_new.enabled = true;
                mainButton.labelNumber.enabled = true;
                mainButton.SetIsCompleted(AllMainMissions[i].isComplete, true);
            }
        }

        for (int i = 0; i < AllSideMissions.Count; i++)
        {
            var sideButton = ms_BattleData.Instance.campaignSideButtons.Find((buttonChapter btn) => { return btn.labelNumber.text == AllSideMissions[i].chapterId.ToString(); });

            sideButton.InitButton(AllSideMissions[i].chapterId);

            if (AllSideMissions[i].isAvailable)
            {
                sideButton.icon_new.enabled = true;
                sideButton.labelNumber.enabled = true;
                sideButton.SetIsCompleted(AllSideMissions[i].isComplete, false);
            }
        }


        // Starts the coroutine by its method name string, so renaming SaveCampaignData needs this
        // string changed too.
        Instance.StartCoroutine("SaveCampaignData");
    }

    /// <summary>
    /// With the tutorial done and no fresh setup pending, this restores saved progress. Otherwise
    /// it hides every "new" icon and replaces only the main battle table with the tutorial rows;
    /// the side table is left as it is.
    /// </summary>
    public static void UpdateCampaign (bool isTutorialCompleted) {
        
        if (isTutorialCompleted == true) {
            if (!ms_BattleData.firstRun) {
                ms_BattleData.Instance.SetupCampaign(isTutorialCompleted);
            }
        } else {
            for (int i = 0; i < ms_BattleData.Instance.campaignMainButtons.Count; i++) {
                ms_BattleData.Instance.campaignMainButtons[i].icon_new.enabled = false;
            }
            for (int i = 0; i < ms_BattleData.Instance.campaignSideButtons.Count; i++)
            {
                ms_BattleData.Instance.campaignSideButtons[i].icon_new.enabled = false;
            }

            CSVMap csvbd = new CSVMap(typeof(battleData));
            battleData_AllMainBattles = csvbd.loadCsvFromFile("TutorialFormat_Missions");
            battleData_AllMainBattles.RemoveAt(battleData_AllMainBattles.Count - 1);
        }
    }

    /// <summary>
    /// Builds records only when a list is empty; otherwise the existing records are kept and only
    /// their flags are overwritten from the profile.
    /// </summary>
    private void GetCampaignProgress (bool istutorialCompleted) {
        ChapterMission battle = null;
        
        if (AllMainMissions.Count == 0) {
            for (int i = 0; i < ms_BattleData.battleData_AllMainBattles.Count; i++) {
                battle = new ChapterMission();
                battle.chapterId = (ms_BattleData.battleData_AllMainBattles[i] as battleData).ChapterID;
                battle.isAvailable = false;
                battle.isComplete = false;
                battle.missionId = (ms_BattleData.battleData_AllMainBattles[i] as battleData).missionID;
                AllMainMissions.Add(battle);
            }
        }

        if (AllSideMissions.Count == 0) {
            for (int i = 0; i < ms_BattleData.battleData_AllSideBattles.Count; i++) {
                battle = new ChapterMission();
                battle.chapterId = (ms_BattleData.battleData_AllSideBattles[i] as battleData).ChapterID;
                battle.isAvailable = false;
                battle.isComplete = false;
                battle.missionId = (ms_BattleData.battleData_AllSideBattles[i] as battleData).missionID;
                AllSideMissions.Add(battle);
            }
        }

        string _chaptersUnlocked;
        DatabaseManager.currentUser.GetProperty("chaptersUnlockedNetwork", out _chaptersUnlocked);

        string _missionsProgressCompleted;
        DatabaseManager.currentUser.GetProperty("missionsProgressCompletedNetwork", out _missionsProgressCompleted);

        string _missionsProgressAvailable;
        DatabaseManager.currentUser.GetProperty("missionsProgressAvailableNetwork", out _missionsProgressAvailable);

        // RemoveEmptyEntries drops the empty piece after the trailing "|", so "1|0|" yields ["1",
        // "0"].
        string[] missionProgress_Completed = _missionsProgressCompleted.Split(new char[] {"|"[0]}, StringSplitOptions.RemoveEmptyEntries);
        string[] missionProgress_Available = _missionsProgressAvailable.Split(new char[] { "|"[0] }, StringSplitOptions.RemoveEmptyEntries);
        // a save from shorter mission tables: the missions it lacks read as null, neither available nor complete
        Array.Resize(ref missionProgress_Completed, AllMainMissions.Count + AllSideMissions.Count);
        // Resizing also cuts off flags beyond the current mission count when a save holds more.
        Array.Resize(ref missionProgress_Available, AllMainMissions.Count + AllSideMissions.Count);

        string[] chapters = _chaptersUnlocked.Split(new char[] { "|"[0] });
        int switcher = 0;

        for (int i = 0; i < AllMainMissions.Count; i++) {
            // Convert.ToByte turns "1" into 1, which is true; a non-numeric entry throws
            // FormatException.
            AllMainMissions[i].isComplete = Convert.ToBoolean(Convert.ToByte(missionProgress_Completed[i]));
            AllMainMissions[i].isAvailable = Convert.ToBoolean(Convert.ToByte(missionProgress_Available[i]));
                        switcher++;
        }

        // switcher now equals the main mission count, so side flags start right after the main
        // ones. With 3 main and 2 side missions, the side records read indices 3 and 4.
        for (int i = 0; i < AllSideMissions.Count; i++)
        {
            AllSideMissions[i].isComplete = Convert.ToBoolean(Convert.ToByte(missionProgress_Completed[switcher]));
            AllSideMissions[i].isAvailable = Convert.ToBoolean(Convert.ToByte(missionProgress_Available[switcher]));
            switcher++;
        }

        int mainchapters = 0;
        for (int i = 0; i < AllMainMissions.Count; i++)
        {
            if (AllMainMissions[i].chapterId > mainchapters)
            { mainchapters = AllMainMissions[i].chapterId; }
        }

        int sidechapters = 0;
        for (int i = 0; i < AllSideMissions.Count; i++)
        {
            if (AllSideMissions[i].chapterId > sidechapters)
            { sidechapters = AllSideMissions[i].chapterId; }
        }

        chaptersUnlockedNetwork = _chaptersUnlocked;
        missionsProgressCompletedNetwork = _missionsProgressCompleted;
        missionsProgressAvailableNetwork = _missionsProgressAvailable;

        // Only a completed tutorial marks the data initialized, so tutorial-time calls still
        // reload the tables next time.
        initialized = istutorialCompleted;
    }

    /// <summary>
    /// Outside a fresh setup, this reloads the tables and saved progress before drawing. InitButton
    /// runs for every mission, so a chapter's button is initialised once per mission in it. Only
    /// available missions enable the icon and label, and SetIsCompleted gets true for main buttons
    /// and false for side ones.
    /// </summary>
    private void SetupCampaign (bool isTutorialCompleted) {
        if (!ms_BattleData.firstRun) {
            Instance.LoadCampaignData();
            GetCampaignProgress(isTutorialCompleted);
        }

        for (int i = 0; i < AllMainMissions.Count; i++)
        {
            var mainButton = ms_BattleData.Instance.campaignMainButtons.Find((buttonChapter btn) => { return btn.labelNumber.text == AllMainMissions[i].chapterId.ToString(); });

            mainButton.InitButton(AllMainMissions[i].chapterId);

            if (AllMainMissions[i].isAvailable)
            {
                mainButton.icon_new.enabled = true;
                mainButton.labelNumber.enabled = true;
                mainButton.SetIsCompleted(AllMainMissions[i].isComplete, true);
            }
        }

        for (int i = 0; i < AllSideMissions.Count; i++)
        {
            var sideButton = ms_BattleData.Instance.campaignSideButtons.Find((buttonChapter btn) => { return btn.labelNumber.text == AllSideMissions[i].chapterId.ToString(); });

            sideButton.InitButton(AllSideMissions[i].chapterId);

            if (AllSideMissions[i].isAvailable)
            {
                sideButton.icon_new.enabled = true;
                sideButton.labelNumber.enabled = true;
                sideButton.SetIsCompleted(AllSideMissions[i].isComplete, false);
            }
        }

        // Clears the fresh-setup state so that later UpdateCampaign calls reload saved progress.
        ms_BattleData.firstRun = false;
    }
}
