/*
 * Drives the main menu: chapter and mission selection, the mission-confirm flow, stamina-gated
 * launch of the battle scene, currency display, and menu music and sounds. A mission begins with
 * SetMission storing the chosen battle row. ConfirmStartMission then reads the matching CSV row,
 * builds the enemy pool, waits for the asset check and opens the ally page. Picking an ally leads
 * to StartMission, which spends stamina and loads the game scene. The static self field lets other
 * menu scripts reach the live instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System;


public class menScript_mainMenu : MonoBehaviour
{
    public static menScript_mainMenu self;

    public UnitManager UNITmanager;

    public GameObject uiObj_ChapterSelect;
    public GameObject characterScreen;

    public ms_PageController PAGEmanager;

    public Text uiLabel_currentChapter;

    public Image uiPortrait_Leader;

    public GameObject uiObj_select_chapter;
    public GameObject uiObj_select_mission;
    public Text uiObj_Coins;

    public Text uiObj_Diamonds;
    public Text UIL_PlayerName;

    public GameObject uiPopup_Diamonds;
    public GameObject uiObj_select_mainmenu;

    public menScript_Popup uiPopup_Confirm;

    public AudioSource _audioSource;
    public AudioClip[] _sfxMenuClips;
    float aspect_factor = 1.55f;

    /// <summary>
    /// Static, so once init succeeds, later calls return early even from a new instance.
    /// </summary>
    public static bool initialized = false;
    void Awake()
    {
        self = this;
    }

    void OnEnable()
    {
        GlobalVals.currentGameState = GameState.MainMenu;
    }

    void Start()
    {
        ResumeMusic();
    }

    public void PlayAudio(int t)
    {
        // t indexes _sfxMenuClips directly; a value outside the array throws.
        _audioSource.PlayOneShot(_sfxMenuClips[t]);
    }

    public void init()
    {
		Debug.Log ("Calling Init");
		// Without an assigned hero, the title play option runs instead and initialized stays
		// false, so the next call tries again.
		if (initialized) {
			Debug.Log ("The mainMenu Script is already initiliazed");
			return;
		} else {
			uiScript_LoadScreen.self.Hide ();

			if (DatabaseManager.HeroAssigned) {
				if (!ConversationManager.TutorialCompleted) {
					ConversationManager.Instance.Initializetutorial ();
				}

				uiObj_ChapterSelect.SetActive (true);
				GlobalVals.currentMenu = uiObj_select_chapter;

				CloseHeroSelection ();

				initialized = true;
			} else {
				ms_PageController.self.TitleOption_Play ();
			}
		}
    }

    public void ShareViaFB(ms_vu_PopUp profile)
    {
        Facebook.FB.Share(profile.Unit.Name, PAGEmanager.uiMenu_Summary.GetComponent<ms_Rewards>().OnShareSuccessFB);
    }

    public void UpdateLeader()
    {
        // The first unit of the current team supplies the leader portrait.
        uiPortrait_Leader.sprite = UnitManager.units_Current[0].GetMenuIcon();
        uiPortrait_Leader.transform.parent.gameObject.SetActive(true);
    }

    public IEnumerator RefreshViewUnit()
    {
        // Yields one frame before looking up the Characters page and switching to it.
        yield return null;
        var menSwitch = GetComponent<menScript_switchMenu>();
        menSwitch.menuToEnable = ms_PageController.self.UIPages.Find(page => page.pageName == "Characters").pageObject;
        menSwitch.Switch();
    }

    public void GotoMainMenu()
    {
        if (GoogleAnalyticsV4.instance != null)
            GoogleAnalyticsV4.instance.LogScreen("Chapter Screen");

        ms_PageController.self.HomeScreen_Main.SetActive(true);

        ms_PageController.self.ShowMenus(true);
        ResumeMusic();
    }

    public void ResumeMusic()
    {
        GetComponent<AudioSource>().Play();
    }

    public void StopMusic()
    {
        GetComponent<AudioSource>().Stop();
    }

    void Update()
    {
        // Refreshed every frame, so currency changes made anywhere appear without an explicit
        // update call.
        uiObj_Coins.text = GlobalVals.CoinsFound.ToString();
        uiObj_Diamonds.text = GlobalVals.Diamonds.ToString();
    }

    public void StartGame()
    {
        StopMusic();
        PAGEmanager.HomeScreen_Main.SetActive(false);
        self.PAGEmanager.menuPage_selectAlly.SetActive(false);

        ms_PageController.self.StartCoroutine(ms_PageController.self.LoadLevelDelay("GameScene"));
    }

    public void CloseHeroSelection()
    {
        GotoMainMenu();
    }

    public void SetChapter(int C)
    {
        self.PlayAudio(Enums.audio.Menu);
        GlobalVals.game_current_chapter = C;
        GlobalVals.currentMenu = uiObj_select_mission;
        uiObj_ChapterSelect.SetActive(false);
        uiObj_select_mission.SetActive(true);
        // The mission list always opens at index 0 after the chapter is set.
        uiObj_select_mission.GetComponent<ms_Missions>().init(0);
    }

    public void SetMission(int M, battleData battleData)
    {
        self.PlayAudio(Enums.audio.Menu);
        ms_BattleData.CurrentBattleData = battleData;
        GlobalVals.game_current_mission = M;
        StartCoroutine(ConfirmStartMission());
    }

    IEnumerator ConfirmStartMission()
    {
        var battleToLoad = string.Empty;

        // The mission type picks the CSV table; an unfinished tutorial overrides it, and any other
        // type leaves the name empty.
        if (GlobalVals.currentMissionType.Equals(Enums.MissionType.MAIN))
            battleToLoad = "battleFormat_MainMissions";
        else if (GlobalVals.currentMissionType.Equals(Enums.MissionType.SIDE))
            battleToLoad = "battleFormat_SideMissions";

        if (!ConversationManager.TutorialCompleted)
            battleToLoad = "TutorialFormat_Missions";

        CSVMap map = new CSVMap(typeof(battleData));

        ArrayList Battles = map.loadCsvFromFile(battleToLoad);
        Battles.RemoveAt(Battles.Count - 1);

        battleData curBattleData = null;

        var iIterator = 0;
        // Rows are matched by position, so game_current_mission acts as a zero-based row index; if
        // no row reaches it, curBattleData stays null.
        foreach (battleData singleBattle in Battles)
        {
            if (iIterator == GlobalVals.game_current_mission)
            {
                curBattleData = singleBattle;
                break;
            }
            iIterator++;
        }

        // Get the strengths and Weak List
        gemType[] StrongWeak = new gemType[2];

        List<String> listOfNames = new List<String>();

        StrongWeak[0] = (gemType)Enum.Parse(typeof(gemType), curBattleData.TypeStrongWeak[0]);
        StrongWeak[1] = (gemType)Enum.Parse(typeof(gemType), curBattleData.TypeStrongWeak[1]);

        listOfNames.Add(curBattleData.Background);

        // Only the first boss ID is used, parsed as an integer and looked up among all units.
        var unitAdd = UnitManager.Instance.AllUnits.Find(unit => unit.unitID == int.Parse(curBattleData.bossID[0]));
        listOfNames.Add(unitAdd.avatar_name);

        UnitManager.Instance.PotentialEnemies.Clear();
        foreach (monsterUnit tmp in UnitManager.Instance.AllUnits)
        {
            if (tmp.Type == StrongWeak[0] || tmp.Type == StrongWeak[1])
            {
                // A unit qualifies when the mission's level range lies inside its encounter range:
                // a mission range of 5 to 10 admits a unit with 1 to 12 but not one with 6 to 12.
                if (GlobalVals.stringArrToIntArr(curBattleData.levelRange)[0] >= tmp.encounterLevel[0]
                    && GlobalVals.stringArrToIntArr(curBattleData.levelRange)[1] <= tmp.encounterLevel[1])
                {
                    UnitManager.Instance.PotentialEnemies.Add(tmp);
                }
            }
        }

        foreach (monsterUnit potentialenemy in UnitManager.Instance.PotentialEnemies)
        {
            listOfNames.Add(potentialenemy.avatar_name);
            listOfNames.Add(potentialenemy.portrait_name);
        }

        LoadAssetBundles.Instance.CheckAssets(listOfNames.ToArray());
        // Set to 1 before the wait, so a CloseConfirm call with another choice during the asset
        // search keeps the ally page closed.
        GlobalVals.ConfirmationChoice = 1;

        while (LoadAssetBundles.Instance.isSearchingSprites)
            yield return null;

        if (GlobalVals.ConfirmationChoice == 1)
            self.PAGEmanager.menuPage_selectAlly.SetActive(true);
    }

    public void StartMission()
    {
        self.PlayAudio(Enums.audio.Menu);
        ms_PageController.self.HideMenus(true);
        self.PAGEmanager.menuPage_selectAlly.SetActive(false);
        // Stamina equal to the cost is enough; otherwise the hidden menus return with the stamina
        // popup and nothing is deducted.
        if (ms_StaminaTracker.CurrentStamina >= ms_BattleData.CurrentBattleData.StaminaCost)
        {
            ms_StaminaTracker.Instance.DeductStamina(ms_BattleData.CurrentBattleData.StaminaCost);
            // The profile is saved right after the deduction, before the scene load begins.
            DatabaseManager.self.UpdateUserProfile();
            ms_PageController.self.HomeScreen_Main.SetActive(false);
            StopMusic();

            GoogleAnalyticsV4.instance.LogScreen("Started Chapter" + ms_Missions.CurrentChapter + " Mission" + ms_Missions.CurrentMission);

            ms_PageController.self.StartCoroutine(ms_PageController.self.LoadLevelDelay("GameScene"));
        }
        else
        {
            ms_PageController.self.ShowMenus(true);
            ms_StaminaTracker.ShowPopup();
        }
    }

    public void OnInsufficientDiamonds()
    {
        ms_PageController.self.UIPages.Find(page => page.pageName == "NomoregemsPopup").pageObject.SetActive(true);
    }

    private UnityEvent m_onPurchaseDiamond;

    /// <summary>
    /// Stores a callback for OnCloseBuyGems to run once when the diamond popup closes.
    /// </summary>
    public void OnInsufficientDiamonds(UnityEvent onPurchaseDiamond)
    {
        this.m_onPurchaseDiamond = onPurchaseDiamond;
        uiObj_select_mainmenu.SetActive(true);
        uiPopup_Diamonds.SetActive(true);
    }

    public void OnCloseBuyGems(menScript_switchMenu menuGem)
    {
        // With a stored callback, the popups close and the callback runs once and is then cleared;
        // otherwise the gem menu steps back through its own history.
        if (m_onPurchaseDiamond != null)
        {
            uiPopup_Diamonds.SetActive(false);
            uiObj_select_mainmenu.SetActive(false);

            this.m_onPurchaseDiamond.Invoke();
            this.m_onPurchaseDiamond = null;
        }
        else
        {
            menuGem.SwitchBack();
        }
    }

    public void ClosePopup(GameObject popup)
    {
        self.PlayAudio(Enums.audio.Menu);
        popup.SetActive(false);
    }

    public void CloseConfirm(int choice)
    {
        self.PlayAudio(Enums.audio.Menu);
        // ConfirmStartMission reads this after its asset wait; 1 opens the ally page.
        GlobalVals.ConfirmationChoice = choice;
        uiPopup_Confirm.gameObject.SetActive(false);
    }
}
