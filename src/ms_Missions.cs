/*
 * Drives a three-step mission menu: phase 0 shows one chapter button for
 * GlobalVals.game_current_chapter, phase 1 lists that chapter's missions, and phase 2 opens the
 * start screen for the chosen mission. ProcessButton advances the phase from the pressed
 * ms_MissionButton, and Back steps it back. Close destroys the spawned buttons and labels, then
 * either hides the menu or rebuilds the chapter view. Mission records and battle rows come from
 * ms_BattleData's static lists, chosen by GlobalVals.currentMissionType. A Roman numeral helper
 * formats the "Location" titles.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class ms_Missions : MonoBehaviour {

    /// <summary>
    /// Set to the shown chapter whenever CreateMissionGroup spawns its chapter button.
    /// </summary>
    public static int CurrentChapter;
    public static int CurrentMission;
    /// <summary>
    /// 0 is the chapter view, 1 the mission list and 2 the start screen; ProcessButton, Back and
    /// Close branch on it.
    /// </summary>
    public int phase = 0;

    public Text ChapterName;
    public Text WorldName;
    public Text[] AllMissionNames;

    public GameObject ChapterButton;

    public GameObject MissionButton;

    public GameObject chapters;
    public GameObject missions;

    /// <summary>
    /// Clones spawned for the current view; they are destroyed and cleared in Close and before each
    /// rebuild.
    /// </summary>
    private List<GameObject> CurrentMissions = new List<GameObject>();
    private List<GameObject> CurrentChapters = new List<GameObject>();

    /// <summary>
    /// The mission number is game_current_mission divided by the chapter button count, plus one,
    /// using integer division. With 10 main buttons and mission 23, 23 / 10 + 1 = 3, giving "Main
    /// Chapter &lt;chapter&gt; Mission 3". Any other mission type keeps an empty prefix and i = -1.
    /// The count must already be nonzero from LoadCampaignData.
    /// </summary>
    public static string GetMissionChapterFormat () {
        string chapAndMiss = string.Empty;

        int i = -1;
        switch (GlobalVals.currentMissionType) {
            case Enums.MissionType.MAIN:
                chapAndMiss = "Main ";
                i = (GlobalVals.game_current_mission / ms_BattleData.NumberOfMainChapter) + 1;
            break;
            case Enums.MissionType.SIDE:
                chapAndMiss = "Side ";
                i = (GlobalVals.game_current_mission / ms_BattleData.NumberOfSideChapter) + 1;
            break;
        default:
            break;
        }

        return string.Format("" + chapAndMiss + "Chapter {0} Mission {1}", GlobalVals.game_current_chapter, i);
    }

    /// <summary>
    /// Only mode 0 builds anything. "LOADING..." stays if the current chapter has no missions,
    /// because CreateMissionGroup then leaves the label alone.
    /// </summary>
    public void init(int mode) {
        ChapterName.text = "LOADING...";

        if (mode == 0)
        {
            CreateMissionGroup();
        }
    }

    /// <summary>
    /// From phase 2 it hides both start screens and returns to the list, and from phase 1 it
    /// returns to the chapters. In phase 0 only the sound plays.
    /// </summary>
    public void Back() {
        menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);

        if (phase == 1)
        {
            missions.SetActive(false);
            chapters.SetActive(true);
            phase = 0;
        }
        else if (phase == 2) {
            missions.SetActive(true);
            mainmission.gameObject.SetActive(false);
            sidemission.gameObject.SetActive(false);
            phase = 1;
        }
    }

    public void OpenScreensFromAlly()
    {
        menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);
        // Phase 0 makes Close hide the menu instead of rebuilding it.
        phase = 0;
        Close();
    }

    /// <summary>
    /// Destroys all spawned objects and start-screen labels. In phase 0 it hides this menu and
    /// shows chapter select; in any other phase init(0) rebuilds the chapter view and resets the
    /// phase to 0.
    /// </summary>
    public void Close() {
        foreach (GameObject go in CurrentMissions)
        {
            Destroy(go);
        }
        CurrentMissions.Clear();

        foreach (GameObject go in CurrentChapters)
        {
            Destroy(go);
        }
        CurrentChapters.Clear();

        foreach(MissionInfoLabel mil in mainmission.previousMissions) {
            Destroy(mil.gameObject);
        }
        mainmission.previousMissions.Clear();

        foreach (MissionInfoLabel mil in sidemission.previousMissions)
        {
            Destroy(mil.gameObject);
        }
        sidemission.previousMissions.Clear();

        if (phase == 0) {
            missions.SetActive(false);
            chapters.SetActive(true);
            
            gameObject.SetActive(false);
            menScript_mainMenu.self.uiObj_ChapterSelect.SetActive(true);
        }
        else
        {
            init(0);
        }
    }

    /// <summary>
    /// Restores the default panel layout and hides the menu without destroying spawned buttons.
    /// </summary>
    public void ResetScreens () {
        chapters.SetActive(true);
        missions.SetActive(false);
        mainmission.gameObject.SetActive(false);
        sidemission.gameObject.SetActive(false);
        
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Phase 0 opens the mission list with the button's chapter name as the world title, and phase
    /// 1 opens the start screen for that mission. In phase 2 the mission is handed to the main
    /// menu, and Close then rebuilds the chapter view because the phase is still 2.
    /// </summary>
    public void ProcessButton(ms_MissionButton mBttn) {
        menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);
        if(phase == 0) {
            foreach (GameObject go in CurrentMissions)
            {
                Destroy(go);
            }
            CurrentMissions.Clear();

            chapters.SetActive(false);
            missions.SetActive(true);

            // CreateMissions lists missions by GlobalVals.game_current_chapter; the ID passed in
            // is not read there.
            CreateMissions(mBttn.ID, mBttn.chapterName.text);
        }
        else if (phase == 1) {
            foreach(MissionInfoLabel mil in mainmission.previousMissions) {
                Destroy(mil.gameObject);
            }
            mainmission.previousMissions.Clear();

            foreach(MissionInfoLabel mil in sidemission.previousMissions) {
                Destroy(mil.gameObject);
            }
            sidemission.previousMissions.Clear();

            missions.SetActive(false);

            if (GlobalVals.currentMissionType == Enums.MissionType.MAIN)
            {
                mainmission.gameObject.SetActive(true);
            }
            else if (GlobalVals.currentMissionType == Enums.MissionType.SIDE)
            {
                sidemission.gameObject.SetActive(true);
            }
            SetCurrentMissionInfo(mBttn.myBattleData, mBttn);
        }
        else {
            menScript_mainMenu.self.SetMission(mBttn.ID, mBttn.myBattleData);
            Close();
        }
    }

    #region Create Missions

    /// <summary>
    /// Spawns at most one chapter button, for the current chapter, using the first matching mission
    /// record for its data. ToArray().ToList() turns the ArrayList into a List&lt;object&gt; so
    /// Find can search it by missionID. The reward text is fixed at 1, and the difficulty shown is
    /// difficultyMultiplier[0].
    /// </summary>
    void CreateMissionGroup () {
        foreach (GameObject go in CurrentChapters)
        {
            Destroy(go);
        }
        CurrentChapters.Clear();

        phase = 0;

        if (GlobalVals.currentMissionType == Enums.MissionType.MAIN)
        {
            List<ChapterMission> missions = ms_BattleData.AllMainMissions.FindAll((ChapterMission x) => { return x.chapterId == GlobalVals.game_current_chapter; });

            if (missions.Count > 0)
            {

                ChapterName.text = "Location " + IntegerToRomanNumeral(GlobalVals.game_current_chapter);

                GameObject go = Instantiate(ChapterButton, Vector3.zero, Quaternion.identity);
                go.transform.SetParent(ChapterButton.transform.parent, false);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                CurrentChapters.Add(go);
                battleData bd = ms_BattleData.battleData_AllMainBattles.ToArray().ToList().Find((object x) => { return (x as battleData).missionID == missions[0].missionId; }) as battleData;

                ms_MissionButton missionBtn = go.GetComponent<ms_MissionButton>();
                missionBtn.chapterName.text = bd.ChapterName;
                missionBtn.ID = missions[0].chapterId;
                missionBtn.rewards.text = "REWARD: " + 1;
                missionBtn.difficult.text = "difficult: " + bd.difficultyMultiplier[0];
                missionBtn.gameObject.SetActive(true);
                go.SetActive(true);
                CurrentChapter = GlobalVals.game_current_chapter;
            }
        }
        else if (GlobalVals.currentMissionType == Enums.MissionType.SIDE)
        {
            List<ChapterMission> missions = ms_BattleData.AllSideMissions.FindAll((ChapterMission x) => { return x.chapterId == GlobalVals.game_current_chapter; });

            if (missions.Count > 0)
            {

                ChapterName.text = "Location " + IntegerToRomanNumeral(GlobalVals.game_current_chapter);

                GameObject go = Instantiate(ChapterButton, Vector3.zero, Quaternion.identity);
                go.transform.SetParent(ChapterButton.transform.parent, false);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                CurrentChapters.Add(go);
                battleData bd = ms_BattleData.battleData_AllSideBattles.ToArray().ToList().Find((object x) => { return (x as battleData).missionID == missions[0].missionId; }) as battleData;

                ms_MissionButton missionBtn = go.GetComponent<ms_MissionButton>();
                missionBtn.chapterName.text = bd.ChapterName;
                missionBtn.ID = missions[0].chapterId;
                missionBtn.rewards.text = "REWARD: " + 1;
                missionBtn.difficult.text = "difficult: " + bd.difficultyMultiplier[0];
                missionBtn.gameObject.SetActive(true);
                go.SetActive(true);
                CurrentChapter = GlobalVals.game_current_chapter;
            }
        }
    }

    /// <summary>
    /// FindAll returns an empty list, never null, so the null check always passes; an empty chapter
    /// simply spawns nothing. Unavailable missions are still spawned but deactivated, so they keep
    /// their place in CurrentMissions. Only available missions load an icon: the first bossID is
    /// parsed as an int and matched against UnitManager's units. The side branch skips missions
    /// with no matching battle row.
    /// </summary>
    void CreateMissions (int gID, string title) {
        phase = 1;

        if (GlobalVals.currentMissionType == Enums.MissionType.MAIN)
        {
            List<ChapterMission> missions = ms_BattleData.AllMainMissions.FindAll((ChapterMission x) => { return x.chapterId == GlobalVals.game_current_chapter; });

            WorldName.text = title;

            if (missions != null)
            {
                ChapterName.text = "Location " + IntegerToRomanNumeral(GlobalVals.game_current_chapter);

                battleData currentBD = null;
                foreach (ChapterMission mission in missions)
                {
                    currentBD = ms_BattleData.battleData_AllMainBattles.ToArray().ToList().Find((object x) => { return (x as battleData).missionID == mission.missionId; }) as battleData;
                    GameObject go = Instantiate(MissionButton, Vector3.zero, Quaternion.identity);
                    go.transform.SetParent(MissionButton.transform.parent, false);
                    CurrentMissions.Add(go);
                    ms_MissionButton missionBtn = go.GetComponent<ms_MissionButton>();

                    missionBtn.chapterName.text = currentBD.battleName;
                    missionBtn.myBattleData = currentBD;
                    missionBtn.ID = mission.missionId;
                    missionBtn.Stamina.text = "STAMINA: " + currentBD.StaminaCost;

                    if (mission.isAvailable) {
                        missionBtn.missionIcon.sprite = UnitManager.Instance.AllUnits.Find((monsterUnit unit) => { return unit.unitID == int.Parse(currentBD.bossID[0]); }).GetMenuIcon();
                    }

                    SetMissionParameter(mission, missionBtn);

                    go.SetActive(mission.isAvailable);
                }
            }
        }
        else if (GlobalVals.currentMissionType == Enums.MissionType.SIDE)
        {
            List<ChapterMission> missions = ms_BattleData.AllSideMissions.FindAll((ChapterMission x) => { return x.chapterId == GlobalVals.game_current_chapter; });

            WorldName.text = title;

            if (missions != null)
            {
                ChapterName.text = "Location " + IntegerToRomanNumeral(GlobalVals.game_current_chapter);

                battleData currentBD = null;
                foreach (ChapterMission mission in missions)
                {
                    currentBD = ms_BattleData.battleData_AllSideBattles.ToArray().ToList().Find((object x) => { return (x as battleData).missionID == mission.missionId; }) as battleData;
                    if (currentBD != null)
                    {
                        GameObject go = Instantiate(MissionButton, Vector3.zero, Quaternion.identity);
                        go.transform.SetParent(MissionButton.transform.parent, false);
                        CurrentMissions.Add(go);
                        ms_MissionButton missionBtn = go.GetComponent<ms_MissionButton>();

                        missionBtn.chapterName.text = currentBD.battleName;
                        missionBtn.myBattleData = currentBD;
                        missionBtn.ID = mission.missionId;
                        missionBtn.Stamina.text = "STAMINA: " + currentBD.StaminaCost;
                        if (mission.isAvailable)
                        {
                            missionBtn.missionIcon.sprite = UnitManager.Instance.AllUnits.Find((monsterUnit unit) => { return unit.unitID == int.Parse(currentBD.bossID[0]); }).GetMenuIcon();
                        }

                        SetMissionParameter(mission, missionBtn);

                        go.SetActive(mission.isAvailable);
                    }
                }
            }
        }
    }

    public Sprite m_missionCompleted;
    public Sprite m_missionFailed;

    /// <summary>
    /// Only completed missions change the background; any other mission keeps the prefab's sprite.
    /// </summary>
    void SetMissionParameter (ChapterMission mission, ms_MissionButton Button) {
        if (mission.isComplete) {
            Button.m_background.sprite = m_missionCompleted;
        }
    }

    /// <summary>
    /// Gathers the buttons placed before the chosen one in CurrentMissions, including deactivated
    /// ones, since only destroyed entries are skipped. A button at index 2 yields those at 0 and 1.
    /// If the button is not found, FindIndex gives -1 and the list stays empty.
    /// </summary>
    void SetCurrentMissionInfo(battleData bd, ms_MissionButton btn) {
        phase = 2;

        List<ms_MissionButton> previousMissions = new List<ms_MissionButton>();

        int missionIndex = CurrentMissions.FindIndex((GameObject mis) => { return mis != null && mis.GetComponent<ms_MissionButton>() == btn; });

        for (int i = 0; i < missionIndex; i++) {
            if (CurrentMissions[i] != null) {
                previousMissions.Add(CurrentMissions[i].GetComponent<ms_MissionButton>());
            }
        }

        if (GlobalVals.currentMissionType == Enums.MissionType.MAIN)
        {
            mainmission.Init(bd, this, btn, previousMissions);
        }
        else if (GlobalVals.currentMissionType == Enums.MissionType.SIDE)
        {
            sidemission.Init(bd, this, btn, previousMissions);
        }
    }

    public StartMissionScreen mainmission;
    public StartMissionScreen sidemission;

    #endregion

    #region Integer To Roman Numeral Function
    /// <summary>
    /// Greedy subtraction from the largest value down, using the subtractive pairs CM, CD, XC, XL,
    /// IX and IV. For 1994: M leaves 994, CM leaves 94, XC leaves 4, and IV gives "MCMXCIV". Inputs
    /// outside 1 to 3999 return an empty string, so chapter 0 shows as "Location ".
    /// </summary>
    public static string IntegerToRomanNumeral(int input)
    { 
        if (input < 1 || input > 3999) 
            return string.Empty;

        string res = string.Empty;

        while (input >= 1000)
        {
            res += "M";
            input -= 1000;
        }

        while (input >= 900)
        {
            res += "CM";
            input -= 900;
        }

        while (input >= 500)
        {
            res += "D";
            input -= 500;
        }

        while (input >= 400)
        {
            res += "CD";
            input -= 400;
        }

        while (input >= 100)
        {
            res += "C";
            input -= 100;
        }

        while (input >= 90)
        {
            res += "XC";
            input -= 90;
        }

        while (input >= 50)
        {
            res += "L";
            input -= 50;
        }

        while (input >= 40)
        {
            res += "XL";
            input -= 40;
        }

        while (input >= 10)
        {
            res += "X";
            input -= 10;
        }

        while (input >= 9)
        {
            res += "IX";
            input -= 9;
        }

        while (input >= 5)
        {
            res += "V";
            input -= 5;
        }

        while (input >= 4)
        {
            res += "IV";
            input -= 4;
        }

        while (input >= 1)
        {
            res += "I";
            input--;
        }

        return res;
    }
    #endregion
}
