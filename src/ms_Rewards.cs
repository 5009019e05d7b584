/*
 * Runs the post-mission reward screen. Callers fill the static mission totals before enabling the
 * object, and OnEnable shows them and starts CalculateLevel. CalculateLevel animates the player XP
 * bar through any level-ups, adds found units to the inventory, and levels team units. After the
 * tutorial it also updates campaign progress, banks coins and diamonds, and saves. The totals are
 * then zeroed and the continue button appears; GotoMainMenu clears foundUnits and returns to
 * mission select. Separate handlers grant one-time Facebook diamond rewards and count calls toward
 * a video ad.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Enums;

public class ms_Rewards : MonoBehaviour
{
    public static bool ShowRewards = false;
    public static ms_Rewards Instance;
    public UnitManager UNITmanager;
    public Image[] uiObj_foundRewards;
    public GameObject uiObj_mainMenu;
    public GameObject uiPopup_Levelup;
    public GameObject uiPopup_GotDiamond;
    public GameObject uiPopup_InventorySpace;
    public ms_vu_PopUp uiPopup_LevelupUnit, uiPopup_LevelupUnitMax;
    public static string MissionName;
    public GameObject bttnContinue;

    /// <summary>
    /// XP for each team slot, indexed in step with UnitManager.units_Current. Negative entries are
    /// not applied.
    /// </summary>
    public static int[] teamExpEarned = new int[5];
    public static List<monsterUnit> foundUnits = new List<monsterUnit>();
    public static int Diamonds;
    public static float ExpEarned;
    public static int CoinsFound;
    /// <summary>
    /// Counts ShowVideo calls since the last ad was shown. An ad is tried once it reaches
    /// m_minMissionVideo.
    /// </summary>
    static uint m_missionCompleted = 0;
    const uint m_minMissionVideo = 2;
    public static bool CountAds = false;

    public UnityEngine.UI.Image ExpBar;
    public Text uiText_MissionName, uiText_CoinsFound, uiText_ExpEarned, uiText_CurrentLevel;
    public Image uiBar_experienceBar;
    public RectTransform foundUnitsList_ContentArea;
    public GameObject UnitButton;
    /// <summary>
    /// Set by DiscardUnits and checked once per found unit in CalculateLevel, so it only affects
    /// units not yet added.
    /// </summary>
    bool DiscardFoundUnits = false;

    // Use this for initialization
    void OnEnable()
    {
        bttnContinue.SetActive(false);
        DiscardFoundUnits = false;
        for (int i = 0; i < uiObj_foundRewards.Length; i++)
        {
            uiObj_foundRewards[i].transform.parent.gameObject.SetActive(false);
        }

        GlobalVals.currentGameState = GameState.Rewards;
        Instance = this;
        uiText_MissionName.text = MissionName;
        uiText_CoinsFound.text = CoinsFound.ToString();
        uiText_ExpEarned.text = ((int)ExpEarned).ToString();

        GoogleAnalyticsV4.instance.LogScreen("Reward Screen");
        StartCoroutine(CalculateLevel());
    }

    public void DiscardUnits()
    {
        DiscardFoundUnits = true;
    }

    public void ViewFoundUnit(ms_te_changeUnit card)
    {
    }

    IEnumerator CalculateLevel()
    {
        // During the tutorial, the animation holds until the conversation releases it.
        if (!ConversationManager.TutorialCompleted)
            while (ConversationManager.PauseRewards)
                yield return null;

        yield return new WaitForSeconds(1.5f);

        // XP is the player's progress inside the current level. foundXP keeps the mission total
        // for the speed rule below.
        float XP = GlobalVals.ExpEarned;
        float foundXP = ExpEarned;
        float ExpToNextLevel = 0f;

        while (ExpEarned > 0)
        {
            // The threshold for level L is L*L*(100+L); for example, level 3 needs 9 * 103 = 927.
            ExpToNextLevel = GlobalVals.Level * GlobalVals.Level * (100 + GlobalVals.Level);

            while (XP < ExpToNextLevel)
            {
                if (ExpEarned <= 0)
                    break;

                // At first the step is 20 * remaining * deltaTime, so the bar slows as XP drains.
                // Once remaining XP is at most half the total, the step becomes a flat tenth of
                // the total per frame, capped at what is left. With 200 found and 16 ms frames,
                // that is 64 per frame at first, then 20.
                var spd = (0.2f * ExpEarned) * 100 * Time.deltaTime;

                if (0.2f * ExpEarned <= foundXP * 0.1f)
                {
                    spd = foundXP * 0.1f;
                }
                if (spd > ExpEarned)
                    spd = ExpEarned;
                XP += spd;
                ExpEarned -= spd;

                ExpBar.fillAmount = XP / ExpToNextLevel;
                yield return null;
            }

            // The popup must be closed before the level rises, and the overflow carries into the
            // next level.
            if (XP >= ExpToNextLevel)
            {
                menScript_mainMenu.self.PlayAudio(3);
                uiPopup_Levelup.SetActive(true);
                while (uiPopup_Levelup.activeSelf)
                {
                    yield return null;
                }
                GlobalVals.Level++;

                XP -= ExpToNextLevel;
                // In the tutorial at most one level-up happens. Any XP still left is dropped when
                // the totals are zeroed.
                if (!ConversationManager.TutorialCompleted)
                    // tutorial
                    break;
            }
            yield return null;
        }

        // If no XP was earned, the threshold was never computed, so the bar is shown full.
        if (ExpToNextLevel > 0)
            ExpBar.fillAmount = XP / ExpToNextLevel;
        else
            ExpBar.fillAmount = 1;

        if (foundUnits.Count != 0)
        {
            for (int i = 0; i < foundUnits.Count; i++)
            {
                var unit = foundUnits[i];
                // One card per found unit. DestroyOnDisable makes ms_te_changeUnit destroy the
                // card when it is disabled.
                GameObject unitButton = Instantiate(UnitButton, Vector3.zero, Quaternion.identity);
                unitButton.transform.SetParent(foundUnitsList_ContentArea, false);

                unitButton.transform.localScale = Vector3.one;

                var changeUnit = unitButton.GetComponent<ms_te_changeUnit>();
                changeUnit.unit = foundUnits[i];
                changeUnit.image.sprite = foundUnits[i].GetMenuIcon();
                changeUnit.DestroyOnDisable = true;

                // Discarding stops at the current unit: its card is not activated here, and
                // neither it nor any later unit is added.
                if (DiscardFoundUnits)
                {
                    break;
                }
                UnitManager.AddUnitToInventory(foundUnits[i]);

                UnitManager.SetUnitData();

                unitButton.SetActive(true);
            }
            if (foundUnits.Count > 5)
            {
                foundUnitsList_ContentArea.localPosition = new Vector3(foundUnitsList_ContentArea.sizeDelta.x / 2f, 0f, 0f);
            }
        }

        if (ConversationManager.TutorialCompleted)
        {
            for (int i = 0; i < UnitManager.units_Current.Length; i++)
            {
                // Empty slots and units already at MaxLevel get no XP.
                if (UnitManager.units_Current[i] == null || UnitManager.units_Current[i].Level >= UnitManager.units_Current[i].MaxLevel)
                {
                    continue;
                }

                // Changes go to the matching record in unitData_OwnedUnits, found by inventoryID.
                monsterUnit processedUnit = UnitManager.unitData_OwnedUnits.Find(unit => unit.inventoryID == UnitManager.units_Current[i].inventoryID);

                //must not have gotten found, shouldnt be possible, but just in case monster not registered.
                if (processedUnit == null)
                {
                    continue;
                }

                ExpToNextLevel = UnitManager.GetNxtLvlXP(processedUnit);

                if (teamExpEarned[i] >= 0)
                    processedUnit.Experience += teamExpEarned[i];

                // At most one level per unit per mission, because the threshold is checked once;
                // any excess stays as Experience.
                if (processedUnit.Experience >= ExpToNextLevel)
                {
                    menScript_mainMenu.self.PlayAudio(3);
                    processedUnit.Level++;
                    if (processedUnit.Level > processedUnit.MaxLevel)
                    {
                        processedUnit.Level = processedUnit.MaxLevel;
                    }
                    processedUnit.Experience -= (int)ExpToNextLevel;

                    var Unit = UNITmanager.AllUnits.Find(unit => unit.unitID == processedUnit.unitID);
                    var atk = Unit.atk_points;
                    var hp = Unit.hit_points;
                    var cost = Unit.Cost;

                    // Growth is (Level / 2) with integer division, times 7.5 to 10 percent of the
                    // template's base stat. Reaching level 5 with base attack 100 adds 2 * (7.5 to
                    // 10), so 15 to 20.
                    processedUnit.atk_points += (int)((processedUnit.Level / 2) * UnityEngine.Random.Range(atk * 0.075f, atk * 0.1f));
                    processedUnit.hit_points += (int)((processedUnit.Level / 2) * UnityEngine.Random.Range(hp * 0.075f, hp * 0.1f));
                    processedUnit.Cost += (int)((processedUnit.Level / 2) * UnityEngine.Random.Range(cost * 0.075f, cost * 0.1f));

                    // The max-level popup shows when this level-up reached the cap. Either popup
                    // blocks until it is closed.
                    if (processedUnit.Level >= processedUnit.MaxLevel)
                    {
                        uiPopup_LevelupUnitMax.Unit = processedUnit;
                        uiPopup_LevelupUnitMax.gameObject.SetActive(true);
                        while (uiPopup_LevelupUnitMax.gameObject.activeSelf)
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        uiPopup_LevelupUnit.Unit = processedUnit;
                        uiPopup_LevelupUnit.gameObject.SetActive(true);
                        while (uiPopup_LevelupUnit.gameObject.activeSelf)
                        {
                            yield return null;
                        }
                    }
                }
            }
        }

        ShowRewards = false;
        if (ConversationManager.TutorialCompleted)
        {
            // Must run before Diamonds is banked, since the first clear of every fifth mission
            // adds one diamond.
            UpdateCampaignProgress();
            GlobalVals.ExpEarned = Mathf.RoundToInt(XP);
            GlobalVals.CoinsFound += CoinsFound;

            GlobalVals.Diamonds += Diamonds;
            if (Diamonds > 0)
            {
                uiPopup_GotDiamond.SetActive(true);
                while (uiPopup_GotDiamond.activeSelf)
                {
                    yield return null;
                }
            }
            yield return new WaitForEndOfFrame();

            SaveRewards();
        }

        // Zeroes the mission totals for the next mission. foundUnits is cleared in GotoMainMenu
        // instead.
        foundXP = 0;
        Diamonds = 0;
        CoinsFound = 0;
        ExpEarned = 0;
        for (int i = 0; i < teamExpEarned.Length; i++)
        {
            teamExpEarned[i] = 0;
        }

        if (!ConversationManager.TutorialCompleted)
            ConversationManager.ShowContinueReward();
        bttnContinue.SetActive(true);
    }

    public void ForceContinue()
    {
        bttnContinue.SetActive(true);
    }

    /// <summary>
    /// On a mission's first clear, marks it complete, unlocks the next id if that mission exists,
    /// and adds a diamond when the id is a multiple of 5. Replays change nothing here but still log
    /// and save.
    /// </summary>
    void UpdateCampaignProgress()
    {
        switch (GlobalVals.currentMissionType)
        {
            case MissionType.MAIN:
                var m = ms_BattleData.AllMainMissions.Find(x => x.missionId == GlobalVals.game_current_mission);
                if (!m.isComplete)
                {
                    m.isComplete = true;

                    var mNxt = ms_BattleData.AllMainMissions.Find(x => x.missionId == GlobalVals.game_current_mission + 1);
                    if (mNxt != null)
                        mNxt.isAvailable = true;

                    //Hack Award diamonds every 5 missions
                    if (GlobalVals.game_current_mission % 5 == 0)
                    {
                        ms_Rewards.Diamonds++;
                    }
                }
                break;
            case MissionType.SIDE:
                var s = ms_BattleData.AllSideMissions.Find(x => x.missionId == GlobalVals.game_current_mission);
                if (!s.isComplete)
                {
                    s.isComplete = true;

                    var sNxt = ms_BattleData.AllSideMissions.Find(x => x.missionId == GlobalVals.game_current_mission + 1);
                    if (sNxt != null)
                        sNxt.isAvailable = true;

                    //Hack Award diamonds every 5 missions
                    if (GlobalVals.game_current_mission % 5 == 0)
                    {
                        ms_Rewards.Diamonds++;
                    }
                }
                break;
        }

        GoogleAnalyticsV4.instance.LogEvent("Mission", "Completed", ms_Missions.GetMissionChapterFormat(), 0);
        ms_BattleData.Instance.StartCoroutine("SaveCampaignData");

        ms_BattleData.UpdateCampaign(ConversationManager.TutorialCompleted);
    }

    void Update()
    {
        // Refreshed every frame, so level-ups from CalculateLevel appear at once.
        uiText_CurrentLevel.text = GlobalVals.Level.ToString();
    }

    public static void SaveRewards()
    {
        DatabaseManager.self.UpdateUserProfile();
    }

    public void ShowVideoAd()
    {
        ShowVideo();
    }

    public void GotoMainMenu()
    {
        if (!ConversationManager.TutorialCompleted)
            ConversationManager.PressedContinueReward();

        menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);
        UnitScreen.IS_LOCK_INTERACTIVE = false;
        menScript_mainMenu.self.ResumeMusic();
        UnitManager.SetUnitData();
        foundUnits.Clear();
        GlobalVals.currentGameState = GameState.MainMenu;
        menScript_mainMenu.self.uiObj_select_mission.SetActive(true);
        menScript_mainMenu.self.uiObj_select_mission.GetComponent<ms_Missions>().Back();
        menScript_mainMenu.self.uiObj_select_mission.GetComponent<ms_Missions>().Close();
        this.gameObject.SetActive(false);

    }

    public void OnLoginSuccessFB()
    {
        // The claim is recorded on the database user, so an authenticated user is required.
        if (!DatabaseManager.UserAuthenticated)
            return;

        // Remembered so AutomaticLoginFB logs in again on later visits.
        PlayerPrefs.SetInt("Social.FB.AutomaticLogin", 1);

        bool claimed = false;
        // The claim flag is a user property, so the 5 diamonds are granted once per account and
        // saved straight away.
        DatabaseManager.currentUser.GetProperty("Social.FB.Login", out claimed);
        if (!claimed)
        {
            GoogleAnalyticsV4.instance.LogEvent("Social", "Login", "Facebook", 0);
            GlobalVals.Diamonds += 5;
            DatabaseManager.currentUser.AddProperty("Social.FB.Login", true);
            SaveRewards();
            uiPopup_GotDiamond.SetActive(true);
        }
    }

    public void OnShareSuccessFB()
    {
        bool claimed = false;
        // Same one-time pattern as login, worth one diamond.
        DatabaseManager.currentUser.GetProperty("Social.FB.Share", out claimed);
        if (!claimed)
        {
            GoogleAnalyticsV4.instance.LogEvent("Social", "Share", "Facebook", 0);
            GlobalVals.Diamonds += 1;
            DatabaseManager.currentUser.AddProperty("Social.FB.Share", true);
            SaveRewards();
            uiPopup_GotDiamond.SetActive(true);
        }
    }

    public void AutomaticLoginFB()
    {
        if (PlayerPrefs.GetInt("Social.FB.AutomaticLogin") == 1)
            Facebook.FB.LogIn(OnLoginSuccessFB);
    }

    public static void ShowVideo()
    {
        // With a minimum of 2, the first call does nothing and the second shows an ad if one is
        // ready. If none is ready, the counter is kept so the next call tries again while an ad is
        // prepared.
        m_missionCompleted++;
        if (m_missionCompleted >= m_minMissionVideo)
        {
            if (AdsManager.Instance.IsVideoAdAvailable())
            {
                AdsManager.Instance.ShowVideoAd();
                m_missionCompleted = 0;
            }
            else
            {
                AdsManager.Instance.PrepareVideoAd();
            }
        }
        CountAds = false;
    }
}
