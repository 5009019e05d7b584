/*
 * Runs a staged in-game tutorial. Awake gathers the Tutorial components on this object and sorts
 * them, and numbered tutorials (indexes 0 to 6) are started, finished and chained by index. Each
 * stage is built from public setup methods, coroutines that poll static flags or game state once
 * per frame, and teardown methods. A setup method often resets the flag that the following wait
 * polls, so it has to run before that wait. Numbered full-screen mask sprites and frame-by-frame
 * gem demos are loaded from Resources to highlight the UI. Static booleans carry tutorial state to
 * and from the rest of the game, and overall completion is stored as a property of the current
 * user.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ConversationManager : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Awake; every static member below dereferences it, so Awake must have run before
	/// any of them are called.
	/// </summary>
	public static ConversationManager Instance;
	public static bool Started;
	public static bool ShowUnits;
	public static bool ShowCreature;
	public static bool ShowHP;
	public static bool ShowCD;
	public static bool MonstersCantDie;
	public static bool Tut_GemMoved;
	public static bool PauseCD;
	public static bool ShowLoot;
	public static bool ShowPause;
	public static bool AllowVictoryScreen;
	public static bool PauseRewards;
	public static bool teamManage;
	public static bool teamChooseMonster;
	public static bool teamEdit;
	public static bool teamSwap;
	public static bool UnitChosen;
	public static bool TargetSelected;
	public static bool menuFuse;
	public static bool SelectingBase;
	public static bool SelectedBase;
	public static bool SelectingIngredient;
	public static bool selectingMonsterForIngredient;

	public static bool menuEvolve;

	public static bool Fused;
	public static bool FusedComplete;
	public static bool FuseClosed;
	public static bool PauseBattle;
	public static bool SkillReady;
	public static bool SkillUsed;
	public static bool MissionsOpened;
	public static bool evolving;
	public static bool lockSwitchBySelectMissionTwo;
	public static bool closedLeaderInfoForSetTarget;
	public static bool lockedFuseMonsterByTutorial;
	public static int ComboCount;
	public static int CurrentBattle;
	public static int UnitsFound;
	/// <summary>
	/// Property key used on DatabaseManager.currentUser to persist whether the whole tutorial
	/// sequence has been completed.
	/// </summary>
	public static string TutorialPrefs = "ConversationManager.TutorialCompleted";
	public static int TutorialPhase = 1;

	#region Tutorial Select Missions Var
	[Header("Tutorial Select Missions Var")]
	public GameObject TutorialChapter;
	public GameObject TutorialSelection;
	#endregion

	#region Ally Tutorial
	[Header("Ally Tutorial")]
	public GameObject TutAllySelection;
	[HideInInspector]
	public ms_Allies TutAllies;
	public static monsterUnit TutAlly;
	public static Master TutMaster;
	#endregion

	#region Mask/Video
	[Header("Mask/Video")]
	[SerializeField]
	private Image m_maskObject;
	#endregion

	#region Tutorials
	[Header("Tutorials")]
	private Tutorial[] m_tutorials;
	/// <summary>
	/// Not cached: every get and set goes straight through DatabaseManager.currentUser, so the
	/// value follows whatever user is current at the time of access.
	/// </summary>
	public static bool TutorialCompleted 
	{
		get
		{
			bool f;
			DatabaseManager.currentUser.GetProperty(TutorialPrefs,out f);
			return f;
		}
		set
		{
			DatabaseManager.currentUser.AddProperty(TutorialPrefs,value);
		}
	}

	/// <summary>
	/// Returns the cached array itself rather than a copy, so anything that reorders or replaces
	/// its elements also changes which index FinishTutorial and Initializetutorial reach.
	/// </summary>
	public Tutorial[] GetTutorials
	{
		get
		{
			return m_tutorials;
		}
	}
	#endregion

	/// <summary>
	/// Only PressedContinueReward sets this true; four wait coroutines poll it, and the step before
	/// each of them clears it so an older true cannot end the wait at once.
	/// </summary>
	private bool m_isGoingToMainMenu;
	#region Avatar

	/// <summary>
	/// While false, CanDoDamage allows all damage; Pre_Show4VideoGem turns it on and
	/// Battle1_Video4Gem turns it off at its end.
	/// </summary>
	private static bool m_checkValueDamage;
	[Header("Avatar")]
	[SerializeField]
	private avatar_naomi Naomi;
	[SerializeField]
	private Text convo_message;
	[SerializeField]
	private GameObject SpeechArea;

	/// <summary>
	/// Cache of loaded mask sprites keyed by mask number; LoadSpriteMask fills it and
	/// UnLoadSpriteMask or UnloadAllMask release the assets.
	/// </summary>
	private Dictionary<int,Sprite> m_mask = new Dictionary <int, Sprite>();
	/// <summary>
	/// The mask number is appended, e.g. 20 gives "Tutorial/Mask/transp_black_20".
	/// </summary>
	private string maskPath = "Tutorial/Mask/transp_black_";
	/// <summary>
	/// LoadGemVideo appends "Basic/" or "Advance/" and then the gemType name.
	/// </summary>
	private string gemVideoPath = "Tutorial/GemsVideo/";


	private bool isTalking = false;
	private bool hasteConvo = false;

	#endregion

	#region Basic

	/// <summary>
	/// Deactivating the object at the end keeps Update from running until one of the
	/// Initializetutorial overloads reactivates it.
	/// </summary>
	void Awake()
	{
		Instance = this;
		m_tutorials = GetComponents<Tutorial>();
		// Array.Sort uses Tutorial's own comparison, so tutorial indexes used elsewhere refer to
		// positions in this sorted order, not component order.
		Array.Sort(m_tutorials);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Picks the first tutorial in sorted order that is not completed; if all are completed the
	/// object is still reactivated but nothing runs.
	/// </summary>
	public void Initializetutorial()
	{
		gameObject.SetActive(true);
		Tutorial TutoToRun = null;
		for(int i = 0 ; i < m_tutorials.Length ; i++)
		{
			if(!m_tutorials[i].IsCompleted)
			{
				TutoToRun = m_tutorials[i];
				break;
			}
		}
		if(TutoToRun != null)
		{
			TutoToRun.Execute();
		}
	}
	/// <summary>
	/// Short-circuits on the persisted flag, so once the whole tutorial is done the index is never
	/// read; otherwise an index outside the array throws IndexOutOfRangeException.
	/// </summary>
	public static bool CanRunTutorial(int tutoNumber)
	{

		return !TutorialCompleted && !Instance.m_tutorials[tutoNumber].IsCompleted && !Instance.m_tutorials[tutoNumber].IsRunning;
	}
	/// <summary>
	/// Unlike the instance overload, this runs the given tutorial without checking IsCompleted or
	/// IsRunning.
	/// </summary>
	public static void Initializetutorial(int tutoNumber)
	{
		Instance.gameObject.SetActive(true);
		Tutorial TutoToRun = Instance.m_tutorials[tutoNumber];
		if(TutoToRun != null)
		{
			TutoToRun.Execute();
		}
	}
	/// <summary>
	/// Only marks the tutorial done; the next one is started separately, which is why callers pair
	/// this with Initializetutorial(n + 1).
	/// </summary>
	public static void FinishTutorial(int tutoNumber)
	{
		Tutorial TutoToRun = Instance.m_tutorials[tutoNumber];
		TutoToRun.IsCompleted = true;
	}

	/// <summary>
	/// True only inside updateSpeech, from setting the text until its short delay ends.
	/// </summary>
	public static bool IsTalking{get{return Instance.isTalking;}}

	/// <summary>
	/// Clears the speech text and hides the avatar and speech bubble; the board fader is hidden
	/// only when a GameManager exists.
	/// </summary>
	private void HideTutorial()
	{
		if(GameManager.self != null)
		{
			GameManager.self.Overly_BoardFader.Hide();
		}
		convo_message.text = string.Empty;
		Naomi.gameObject.SetActive(false);
		SpeechArea.gameObject.SetActive(false);
	}
	#endregion

	#region Dialogue

	/// <summary>
	/// The caller must yield on this so the speech area is shown only after the avatar reports it
	/// is initialized.
	/// </summary>
	public static IEnumerator InitAvatar(Vector2 pos)
	{
		Instance.Naomi.init(pos);
		while(!Instance.Naomi.initialized)
			yield return null;
		
		Instance.SpeechArea.gameObject.SetActive(true);
		
	}
	/// <summary>
	/// StartCoroutine runs updateSpeech up to its first yield right away, so isTalking is already
	/// true at the first loop test. The loop ends only when talking has finished and a left click
	/// happens in that same frame, so a click during the delay does not end it.
	/// </summary>
	public static IEnumerator RunSpeech(string speech)
	{
		Instance.StartCoroutine(Instance.updateSpeech(speech));
		while (Instance.isTalking || !Instance.isTalking && !Input.GetMouseButtonDown(0)) {

			yield return null;
		}
		
	}
	
	private IEnumerator updateSpeech(string strComplete) {
		Naomi.SetState(avatar_state.smiling, 3, false);
		hasteConvo = false;
		convo_message.text = string.Empty;
		isTalking = true; 

		// The whole line appears at once, trimmed, with "Tap"/"tap" replaced by "Click"/"click",
		// e.g. "Tap a gem" becomes "Click a gem"; the replacement is case-sensitive, so "TAP" is
		// left unchanged.
		convo_message.text = strComplete.Trim().Replace("Tap","Click").Replace("tap","click");
		// Keeps isTalking true for at least this delay, so RunSpeech cannot finish before the
		// avatar is switched back to blinking.
		yield return new WaitForSeconds(0.035f);

		isTalking = false;
		Naomi.SetState(avatar_state.blinking, 60, false);
	}

	private void Update()
	{
		if (isTalking && Input.GetMouseButtonDown(0))
		{
			hasteConvo = true;
		}
	}
	#endregion



	#region Manage Mask
	
	/// <summary>
	/// Unloads every cached sprite, empties the cache and clears the Image sprite so it keeps no
	/// reference to an unloaded asset.
	/// </summary>
	private void UnloadAllMask()
	{
		foreach (KeyValuePair<int,Sprite> pair in m_mask) 
		{
			Resources.UnloadAsset(pair.Value);
		}
		m_mask.Clear();
		m_maskObject.sprite = null;
	}
	
	/// <summary>
	/// Does nothing for a number that is not cached; it does not touch the Image, which
	/// HideMask(int) hides first.
	/// </summary>
	private void UnLoadSpriteMask(int number)
	{
		if(m_mask.ContainsKey(number))
		{
			Resources.UnloadAsset(m_mask[number]);
			m_mask.Remove(number);
		}
	}
	
	
	/// <summary>
	/// Loads each number at most once; Resources.Load returns null for a missing path, and that
	/// null is cached and returned as well.
	/// </summary>
	private Sprite LoadSpriteMask(int number)
	{
		if(!m_mask.ContainsKey(number))
		{
			Sprite loaded = Resources.Load<Sprite>(maskPath + number);
			m_mask.Add(number,loaded);
		}
		return m_mask[number];
	}
	
	/// <summary>
	/// Replacing the sprite leaves the previously shown mask in the cache until it is unloaded by
	/// number or by UnloadAllMask.
	/// </summary>
	private void ShowMask(int number)
	{
		if(GameManager.self != null)
		{
			GameManager.self.Overly_BoardFader.Hide();
		}
		m_maskObject.gameObject.SetActive(true);
		m_maskObject.sprite = LoadSpriteMask(number);
	}
	
	/// <summary>
	/// Keeps the current sprite cached for a later ShowMask of the same number.
	/// </summary>
	private void HideMask()
	{
		m_maskObject.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Unloads only the given number; if another mask is showing, that one stays cached.
	/// </summary>
	private void HideMask(int number)
	{
		m_maskObject.gameObject.SetActive(false);
		UnLoadSpriteMask(number);
	}
	#endregion

	#region Manage Video
	/// <summary>
	/// For example, gemType.heart with isBasic true loads "Tutorial/GemsVideo/Basic/heart".
	/// </summary>
	private AnimatedVideo LoadGemVideo(gemType gemTy,bool isBasic)
	{
		return Resources.Load<AnimatedVideo>(gemVideoPath + (isBasic ? "Basic/" : "Advance/") + gemTy);
	}
	
	/// <summary>
	/// Besides unloading the asset, it deactivates the demo screen and clears its sprite.
	/// </summary>
	private void UnloadVideoGem(AnimatedVideo video)
	{
		GameManager.self.tut_DemoScreen.gameObject.SetActive(false);
		GameManager.self.tut_DemoScreen.sprite = null;
		Resources.UnloadAsset(video);
	}
	#endregion

	#region Final Reward

	/// <summary>
	/// With raycasts off, clicks pass through the mask to the UI behind it while mask 20 is shown.
	/// </summary>
	public static void ShowContinueReward()
	{
		Instance.m_maskObject.raycastTarget = false;
		Instance.ShowMask(20);
	}

	/// <summary>
	/// Setting the flag releases Battle1_WaitForContinue or whichever other menu wait is polling
	/// it.
	/// </summary>
	public static void PressedContinueReward()
	{
		Instance.m_isGoingToMainMenu = true;
		Instance.HideMask(20);
		Instance.m_maskObject.raycastTarget = true;
	}
	#endregion

	/// <summary>
	/// Undoes Pre_SecondBattle_SelectChapter: it restores the map's default position, reactivates
	/// every child, deactivates the last child again and then hides the map's parent.
	/// </summary>
	private void SetMapDefaultPosition()
	{
		GameObject WorldMapPage = ms_PageController.self.UIPages.Find((ms_PageController.UIPage page) => {return page.pageName == "WorldMap";}).pageObject;
		WorldMapPage.SetActive(true);
		GameObject map = WorldMapPage.transform.Find("Map").gameObject;
		map.GetComponent<RectTransform>().anchoredPosition = map.GetComponent<WorldMapDragger>().defaultPosition;
		for (int i = 0; i < map.transform.childCount; i++) 
		{
			map.transform.GetChild(i).gameObject.SetActive(true);
		}
		map.transform.GetChild(map.transform.childCount-1).gameObject.SetActive(false);
		map.transform.parent.gameObject.SetActive(false);
	}

	#region Battle 1 : Intro
	/// <summary>
	/// Pauses cooldowns and resets UnitsFound before the intro mask is shown.
	/// </summary>
	public void PreIntroTutorial()
	{
		lockSwitchBySelectMissionTwo = true;
		PauseCD = true;
		UnitsFound = 0;
		ShowMask(0);
	}
	
	/// <summary>
	/// Selects mission 0 with the first tutorial battle data before starting the game.
	/// </summary>
	public void PostIntroTutorial()
	{
		lockSwitchBySelectMissionTwo = false;
		GlobalVals.game_current_mission = 0;
		ms_BattleData.CurrentBattleData = ms_BattleData.BattleDataTutorial1;
		HideMask();
		HideTutorial();
		menScript_mainMenu.self.StartGame();
	}
	

	/// <summary>
	/// Gem movement is blocked before waiting, so the board cannot be used between entering Playing
	/// state and the mask appearing.
	/// </summary>
	public IEnumerator Battle1_Init()
	{
		GameManager.self._CanMoveGems  = false;
		while(GlobalVals.currentGameState != GameState.Playing)
		{
			yield return null;
		}
		ShowMask(0);
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(true);
		yield return new WaitForSeconds(0.25f);
	}
	

	public void PreShowUnit()
	{
		ShowUnits = true;
		ShowMask(20);
	}
	
	public void PostShowUnit()
	{
		ShowUnits = false;
		HideMask(20);
	}
	
	public void PreShowEnemy()
	{
		ShowMask(13);
		ShowCreature = true;
	}
	
	public void PostShowEnemy()
	{
		HideMask();
		ShowCreature = false;
	}
	
	public void PreShowHealthBar()
	{
		ShowMask(21);
		ShowHP = true;
	}
	
	public void PostShowHealthBar()
	{
		HideMask(21);
		ShowHP = false;
	}
	
	
	public void PreShowBattleButton()
	{
		ShowMask(6);
	}
	
	public void PostShowBattleButton()
	{
		GameManager.self.BOARDmanager.BlockHideButton(false);
	}
	
	/// <summary>
	/// Raycasts are off while waiting so the player can press the real board-open control through
	/// the mask; they are restored once the board reports open.
	/// </summary>
	public IEnumerator Battle1_WaitOpenBoard()
	{
		m_maskObject.raycastTarget = false;
		while(!GameManager.self.BOARDmanager.IsOpenBoard)
		{
			yield return null;
		}
		m_maskObject.raycastTarget = true;
	}

	
	public void PreShowGemTutorial()
	{
		HideMask(6);
		ShowMask(4);
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(true);
		GameManager.self.tut_DemoScreen.gameObject.SetActive(true);
		// Shows the first frame of the basic demo for the first current unit's gem type as a still
		// image until Battle1_VideoGem animates it.
		GameManager.self.tut_DemoScreen.sprite = LoadGemVideo(UnitManager.units_Current[0].Type,true).m_frames[0];
	}
	
	/// <summary>
	/// The frame index advances by frames.Length * deltaTime / 2 per frame, so one pass takes about
	/// two seconds whatever the frame count; for example, 40 frames at 60 fps advance about 0.33
	/// per update, about 120 updates in all.
	/// </summary>
	public IEnumerator Battle1_VideoGem()
	{
		float i = 0;
		bool canSkip = false;
		AnimatedVideo GemDemo_Basic = LoadGemVideo(UnitManager.units_Current[0].Type,true);
		// Exits only after at least one full pass has set canSkip and a left click arrives in the
		// same frame; until then the demo loops from frame 0.
		while(!canSkip || !Input.GetMouseButtonDown(0))
		{
			GameManager.self.tut_DemoScreen.sprite = GemDemo_Basic.m_frames[(int)i];
			i+= GemDemo_Basic.m_frames.Length * Time.deltaTime / 2;
			if(i >= GemDemo_Basic.m_frames.Length)
			{
				canSkip = true;
				i = 0;
			}
			yield return null;
		}
		int lenght = GemDemo_Basic.m_frames.Length;
		// Leaves the last frame on screen after the loop ends.
		GameManager.self.tut_DemoScreen.sprite = GemDemo_Basic.m_frames[lenght-1];
	}
	
	public void PreShowForBAttle()
	{
	}
	
	public void PostShowForBAttle()
	{
		// Loads the same path again to get the asset reference to unload.
		UnloadVideoGem(LoadGemVideo(UnitManager.units_Current[0].Type,true));
		HideMask(4);
		HideTutorial();
		GameManager.self._CanMoveGems  = true;
		GameManager.self.BOARDmanager.HideBoardBy(false);
		GameManager.self.BOARDmanager.BlockHideButton(false);
		// FindGameObjectsWithTag returns active objects only, so the call reaches only gems
		// present at this moment.
		GameObject[] AllGems = GameObject.FindGameObjectsWithTag ("Gem");
		foreach (GameObject Gem in AllGems) 
		{
			Gem.GetComponent<GemScript>().ShowType(UnitManager.units_Current[0].Type);
		}
	}
	
	/// <summary>
	/// Repeats the query every frame while battle 1 is current, so gems that appear during the
	/// battle also get ShowType for the unit's type.
	/// </summary>
	public IEnumerator Battle1_WaitBattle()
	{
		while(BattleManager.self.game_currentBattle == 1)
		{
			GameObject[] AllGems = GameObject.FindGameObjectsWithTag ("Gem");
			foreach (GameObject Gem in AllGems) 
			{
				Gem.GetComponent<GemScript>().ShowType(UnitManager.units_Current[0].Type);
			}
			yield return null;
		}
		yield return new WaitForSeconds(1);
	}

	
	/// <summary>
	/// Gems are null-checked before ShowType(gemType.all) is called.
	/// </summary>
	public void PreShowGreatJob()
	{
		GameManager.self._CanMoveGems  = false;
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(true);
		GameObject[] AllGems = GameObject.FindGameObjectsWithTag ("Gem");
		foreach (GameObject Gem in AllGems) 
		{
			if(Gem != null)
			{
				Gem.GetComponent<GemScript>().ShowType(gemType.all);
			}
		}
		ShowMask(0);
	}
	
	public void PostShowGreatJob()
	{
		HideMask();
	}
	#endregion

	#region Battle 1 : Part 1

	public void Pre_ShowEnemyCD()
	{
		ShowMask(13);
		ShowCD = true;
	}
	
	/// <summary>
	/// Forces every tagged monster's cooldown to 1 and sets MonstersCantDie, which WaitForBattle
	/// clears once Tut_GemMoved is set.
	/// </summary>
	public void Post_ShowEnemyCD()
	{
		HideTutorial();
		HideMask();
		ShowCD = false;
		PauseCD = false;
		Tut_GemMoved = false;
		GameManager.self._CanMoveGems = true;
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(false);
		
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Monster");
		foreach (GameObject enemy in enemies) 
		{
			enemy.GetComponent<battle_EnemyUnit>().ForceCD(1);
		}
		MonstersCantDie = true;
	}
	
	/// <summary>
	/// Ends only after Tut_GemMoved becomes true, which must happen outside this class because
	/// Post_ShowEnemyCD cleared it.
	/// </summary>
	public IEnumerator WaitForBattle()
	{
		while(!Tut_GemMoved)
		{
			yield return null;
		}
		MonstersCantDie = false;
		GameManager.self._CanMoveGems  = false;
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(true);
		yield return new WaitForSeconds(0.5f);
	}
	#endregion

	#region Battle 1 : Part 2

	public void Pre_ShowEnemyAttack()
	{
		ShowMask(13);
	}
	
	public void Pre_ShowHeartBoard()
	{
		HideMask();
		ShowMask(4);
		GameManager.self.tut_DemoScreen.gameObject.SetActive(true);
		GameManager.self.tut_DemoScreen.sprite = LoadGemVideo(gemType.heart,true).m_frames[0];
	}
	
	public IEnumerator Battle1_VideoHearth()
	{
		float i = 0;
		bool canSkip = false;
		AnimatedVideo GemDemo_Basic = LoadGemVideo(gemType.heart,true);
		while(!canSkip || !Input.GetMouseButtonDown(0))
		{
			GameManager.self.tut_DemoScreen.sprite = GemDemo_Basic.m_frames[(int)i];
			i+= GemDemo_Basic.m_frames.Length * Time.deltaTime / 2;
			if(i >= GemDemo_Basic.m_frames.Length)
			{
				canSkip = true;
				i = 0;
			}
			yield return null;
		}
		int lenght = GemDemo_Basic.m_frames.Length;
		GameManager.self.tut_DemoScreen.sprite = GemDemo_Basic.m_frames[lenght-1];
	}
	
	public void Post_ShowVideoHearth()
	{
		HideMask();
		BoardManager.self.SetTutorialBoard(gemType.heart);
		UnloadVideoGem(LoadGemVideo(gemType.heart,true));
		HideTutorial();
		GameManager.self._CanMoveGems  = true;
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(false);
	}
	
	/// <summary>
	/// CurrentBattle is a static of this class that is not updated here, so the wait depends on
	/// code elsewhere advancing it to the battle total.
	/// </summary>
	public IEnumerator Battle1_WaitForKillSecond()
	{
		while(CurrentBattle < BattleManager.self.game_totalBattles)
		{
			yield return null;
		}
		GameManager.self._CanMoveGems  = false;
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(true);
	}
	
	public void Pre_ShowFirstTimeBoss()
	{
		ShowMask(13);
	}
	
	/// <summary>
	/// Example with the check active: a 5-combo of the first unit's type returns true, a 3-combo of
	/// that type returns false, and any combo of another type returns false.
	/// </summary>
	public static bool CanDoDamage(int comboNumber, gemType typ)
	{
		if(!m_checkValueDamage)
		{
			return true;
		}
		if(UnitManager.units_Current[0].Type != typ)
		{
			return false;
		}
		if(comboNumber < 4)
		{
			return false;
		}
		return true;
	}
	#endregion

	#region Battle 1 : Part 3
	
	/// <summary>
	/// Enables the damage check and pauses cooldowns, so only combos of four or more of the unit's
	/// gem type count until the check is cleared.
	/// </summary>
	public void Pre_Show4VideoGem()
	{
		HideMask(13);
		ShowMask(4);
		BoardManager.self.SetTutorialBoard(UnitManager.units_Current[0].Type);
		GameManager.self.tut_DemoScreen.gameObject.SetActive(true);
		GameManager.self.tut_DemoScreen.sprite = LoadGemVideo(UnitManager.units_Current[0].Type,false).m_frames[0];
		PauseCD = true;
		m_checkValueDamage = true;
	}
	
	/// <summary>
	/// Each round waits for the board to finish breaking, snapshots ComboCount and resets it,
	/// replays the advanced demo and re-enables moves, then waits until ComboCount differs from the
	/// snapshot. For example, a 3-combo ends that wait but not the loop, so the demo replays; a
	/// 4-combo or more exits. Afterwards it waits for the final battle to end, hides the board,
	/// pauses two seconds and turns the damage check off.
	/// </summary>
	public IEnumerator Battle1_Video4Gem()
	{
		ComboCount = 0;
		while(ComboCount < 4 )
		{
			ComboCount = 0;
			while(BoardManager.self.isBreaking)
			{
				yield return null;
			}
			int stamp_combo = ComboCount;
			ComboCount = 0;
			GameManager.self.BOARDmanager.BlockHideButton(true);
			GameManager.self.BOARDmanager.HideBoardBy(true);
			GameManager.self._CanMoveGems  = false;
			BoardManager.self.SetTutorialBoard(UnitManager.units_Current[0].Type);
			ShowMask(4);
			GameManager.self.tut_DemoScreen.gameObject.SetActive(true);
			float i = 0;
			bool canSkip = false;
			AnimatedVideo GemDemo_Advance = LoadGemVideo(UnitManager.units_Current[0].Type,false);
			
			while (!canSkip || !Input.GetMouseButtonDown(0)) {
				GameManager.self.tut_DemoScreen.sprite = GemDemo_Advance.m_frames [(int)i];
				i += GemDemo_Advance.m_frames.Length * Time.deltaTime / 2;
				if (i >= GemDemo_Advance.m_frames.Length) {
					canSkip = true;
					i = 0;
				}
				yield return null;
			}
			
			GameManager.self.tut_DemoScreen.gameObject.SetActive(false);
			HideMask();
			HideTutorial();
			GameManager.self._CanMoveGems  = true;
			GameManager.self.BOARDmanager.BlockHideButton(false);
			GameObject[] AllGems = GameObject.FindGameObjectsWithTag ("Gem");
			foreach (GameObject Gem in AllGems) 
			{
				Gem.GetComponent<GemScript>().ShowType(UnitManager.units_Current[0].Type);
			}
			while(stamp_combo == ComboCount)
			{
				yield return new WaitForEndOfFrame();
			}
			if(ComboCount >= 4)
				break;

			yield return new WaitForEndOfFrame();
		}

		// Waits while the current battle index still equals the battle total, i.e. until the last
		// battle is over.
		while(BattleManager.self.game_currentBattle == BattleManager.self.game_totalBattles)
		{
			yield return null;
		}
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(true);
		yield return new WaitForSeconds(2f);
		m_checkValueDamage = false;
	}
	
	/// <summary>
	/// Releases the demo, the mask and the tutorial-only limits on damage and cooldowns before the
	/// victory screen.
	/// </summary>
	public void Pre_ShowVictoryScreen()
	{
		GameManager.self._CanMoveGems  = true;
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(false);
		UnloadVideoGem(LoadGemVideo(UnitManager.units_Current[0].Type,false));
		HideMask(4);
		MonstersCantDie = false;
		PauseCD = false;
	}
	
	/// <summary>
	/// AllowVictoryScreen and PauseRewards are flags read outside this class; Post_TalkReward
	/// clears PauseRewards again.
	/// </summary>
	public void Post_ShowVictoryScreen()
	{
		AllowVictoryScreen = true;
		PauseRewards = true;
		HideTutorial();
	}
	
	public IEnumerator WaitToMainMenuScene()
	{
		while(SceneManager.GetActiveScene().name != "MainMenu")
		{
			yield return null;
		}
	}
	
	public void Post_TalkReward()
	{
		PauseRewards = false;
		HideTutorial();
		m_isGoingToMainMenu = false;
	}
	
	/// <summary>
	/// Released by PressedContinueReward; both intro-battle tutorials are marked done before
	/// tutorial 2 starts.
	/// </summary>
	public IEnumerator Battle1_WaitForContinue()
	{
		while(!m_isGoingToMainMenu)
		{
			yield return null;
		}
		
		FinishTutorial(0);
		FinishTutorial(1);
		Initializetutorial(2);
	}
	#endregion

	#region Select Team
	/// <summary>
	/// Mask 22 is shown with raycasts off and teamManage cleared, so the next wait ends only when
	/// teamManage is set again.
	/// </summary>
	public void Pre_IntroSelectTeam()
	{
		m_maskObject.raycastTarget = false;
		ShowMask(22);
		teamManage = false;
	}
	
	public IEnumerator SelectTeam_WaitForPanelManage()
	{
		while(!teamManage)
		{
			yield return null;
		}
		m_maskObject.raycastTarget = true;
		HideMask(22);
	}
	
	public void Pre_SelectTeam_PreMoveMonster()
	{
		ShowMask(0);
	}
	
	public void Pre_SelectTeam_MoveMonster()
	{
		ShowMask(23);
		UnitChosen = false;
		m_maskObject.raycastTarget = false;
	}
	
	/// <summary>
	/// Tutorial 2 is marked finished here, as soon as a unit is chosen, although its later steps
	/// still run before SelectTeam_WaitForMainMenu starts tutorial 3.
	/// </summary>
	public IEnumerator SelectTeam_WaitMoveTeam()
	{
		while(!UnitChosen)
		{
			yield return null;
		}
		m_maskObject.raycastTarget = true;
		FinishTutorial(2);
	}
	
	public void Pre_SelectTeam_AfterMove()
	{
		HideMask(23);
		ShowMask(0);
	}
	
	public void Pre_SelectTeam_AfterMove2()
	{
		ShowMask(26);
	}
	
	/// <summary>
	/// Clearing the flag here means the following wait ends only when PressedContinueReward is
	/// called again.
	/// </summary>
	public void Pre_SelectTeam_GoToMainMenu()
	{
		m_maskObject.raycastTarget = false;
		HideMask(26);
		ShowMask(5);
		m_isGoingToMainMenu = false;
	}
	
	public IEnumerator SelectTeam_WaitForMainMenu()
	{
		while(!m_isGoingToMainMenu)
		{
			yield return null;
		}
		HideMask(5);
		HideTutorial();
		Initializetutorial(3);
	}


	#endregion

	#region Fight 2 : Select LvL

	/// <summary>
	/// Does the reverse of SetMapDefaultPosition: the map is moved to tutorialMissionPoint and only
	/// its last child is left active, with the chapter overlay and mask 17 shown.
	/// </summary>
	public void Pre_SecondBattle_SelectChapter()
	{
		GameObject WorldMapPage = ms_PageController.self.UIPages.Find((ms_PageController.UIPage page) => {return page.pageName == "WorldMap";}).pageObject;
		WorldMapPage.SetActive(true);
		GameObject map = WorldMapPage.transform.Find("Map").gameObject;
		map.GetComponent<RectTransform>().anchoredPosition = map.GetComponent<WorldMapDragger>().tutorialMissionPoint;
		for (int i = 0; i < map.transform.childCount; i++) 
		{
			map.transform.GetChild(i).gameObject.SetActive(false);
		}
		map.transform.GetChild(map.transform.childCount-1).gameObject.SetActive(true);
		TutorialChapter.SetActive(true);
		ShowMask(17);
		m_maskObject.raycastTarget = false;
	}
	
	/// <summary>
	/// Setting MissionsOpened releases SecondBattle_WaitForOpenChapter.
	/// </summary>
	public void Tut_OpenMissions()
	{
		ms_PageController.self.HideMenus(true);
		TutorialChapter.SetActive(false);
		TutorialSelection.SetActive(true);
		MissionsOpened = true;
	}
	
	public IEnumerator SecondBattle_WaitForOpenChapter()
	{
		while(!MissionsOpened)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// lockSwitchBySelectMissionTwo stays true until Pre_SecondBattle_IntroTarget clears it in the
	/// next battle.
	/// </summary>
	public void Pre_SecondBattle_SelectMission()
	{
		HideMask(17);
		ShowMask(26);
		ms_PageController.self.ShowMenus(true);
		lockSwitchBySelectMissionTwo = true;
	}

	#endregion
	
	#region Fight 2 : Select Team

	/// <summary>
	/// Setting mission 1 is what releases SecondBattle_WaitForOpenMission.
	/// </summary>
	public void Tut_ChooseAlly()
	{
		GlobalVals.game_current_mission = 1;
		TutorialSelection.SetActive(false);
		TutAllySelection.SetActive(true);
	}

	public IEnumerator SecondBattle_WaitForOpenMission()
	{
		while(GlobalVals.game_current_mission != 1)
		{
			yield return null;
		}
	}

	public void Pre_SecondBattle_SelectAlly()
	{
		HideMask(26);
		m_maskObject.raycastTarget = true;
		ms_PageController.self.ShowMenus(true);
	}

	#endregion

	#region Fight 2 : TutorialFight

	/// <summary>
	/// The chosen ally's unit and master are kept in the static TutAlly and TutMaster before the
	/// second tutorial battle data is selected and the game starts.
	/// </summary>
	public void Tut_StartMission2(uiScript_Button_Ally ally)
	{
		TutAllySelection.SetActive(false);
		TutAlly = ally.unit;
		TutMaster = ally.master;
		ms_BattleData.CurrentBattleData = ms_BattleData.BattleDataTutorial2;
		HideTutorial();
		menScript_mainMenu.self.StartGame();
	}

	public IEnumerator SecondBattle_WaitForGameStart()
	{
		while(GlobalVals.currentGameState != GameState.Playing)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Clears TargetSelected so SecondBattle_WaitForSelectTarget waits for a fresh selection.
	/// </summary>
	public void Pre_SecondBattle_IntroTarget()
	{
		m_maskObject.raycastTarget = false;
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(true);
		UnitsFound = 0;
		lockSwitchBySelectMissionTwo = false;
		GameManager.self._CanMoveGems  = false;
		TargetSelected = false;
		ShowMask(27);
	}

	public IEnumerator SecondBattle_WaitForSelectTarget()
	{
		while(!TargetSelected) 
		{
			yield return null;
		}
	}

	public void Post_SecondBattle_IntroTarget()
	{
		m_maskObject.raycastTarget = true;
		GameManager.self.BOARDmanager.BlockHideButton(false);
		GameManager.self._CanMoveGems  = true;
		HideMask(27);
		HideTutorial();
	}

	public IEnumerator SecondBattle_WaitForBoss()
	{
		while(BattleManager.self.game_currentBattle < BattleManager.self.game_totalBattles) 
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);

	}

	/// <summary>
	/// Sets each team member's skill cooldown to 0 and clears both skill flags that
	/// SecondBattle_WaitForSelectSkill checks in turn.
	/// </summary>
	public void Pre_SecondBattle_IntroSkill()
	{
		GameManager.self._CanMoveGems  = false;
		GameManager.self.BOARDmanager.HideBoardBy(true);
		GameManager.self.BOARDmanager.BlockHideButton(true);
		m_maskObject.raycastTarget = false;
		ShowMask(28);
		GameObject[] members = GameObject.FindGameObjectsWithTag("Member");
		foreach (GameObject member in members) 
		{
			member.GetComponent<battle_TeamUnit>().ForceSkillCD(0);
		}
		SkillReady = false;
		SkillUsed = false;
	}

	/// <summary>
	/// Requires SkillReady first and only then SkillUsed, so a use is counted only after readiness
	/// has been seen.
	/// </summary>
	public IEnumerator SecondBattle_WaitForSelectSkill()
	{
		while(!SkillReady)
		{
			yield return null;
		}
		while(!SkillUsed)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Clears m_isGoingToMainMenu so SecondBattle_WaitForBackToMenu waits for a new continue press.
	/// </summary>
	public void Post_SecondBattle_SelectSkill()
	{
		HideMask(28);
		m_maskObject.raycastTarget = true;
		m_isGoingToMainMenu = false;
		GameManager.self._CanMoveGems  = true;
		GameManager.self.BOARDmanager.BlockHideButton(false);
		HideTutorial();
		AllowVictoryScreen = true;
	}

	/// <summary>
	/// Restores the world map layout changed for chapter selection before finishing tutorial 3 and
	/// starting tutorial 4.
	/// </summary>
	public IEnumerator SecondBattle_WaitForBackToMenu()
	{
		while(!m_isGoingToMainMenu)
		{
			yield return null;
		}
		SetMapDefaultPosition();
		FinishTutorial(3);
		Initializetutorial(4);
	}
	
	#endregion

	#region Fuse

	/// <summary>
	/// Same opening as the team-selection step: teamManage is cleared and mask 22 shown with
	/// raycasts off.
	/// </summary>
	public void Pre_Fuse_Init()
	{
		teamManage = false;
		m_maskObject.raycastTarget = false;
		ShowMask(22);
	}
	
	public IEnumerator Fuse_WaitForPanelManage()
	{
		while(!teamManage)
		{
			yield return null;
		}
	}
	
	public void Pre_Fuse_SelectMinion()
	{
		m_maskObject.raycastTarget = false;
		HideMask(22);
		ShowMask(29);
		teamChooseMonster = false;
	}
	
	public IEnumerator Fuse_WaitForChooseChar()
	{
		while(!teamChooseMonster)
		{
			yield return null;
		}
	}
	
	public void Pre_Fuse_SelectFusePanel()
	{
		HideMask(29);
		ShowMask(30);
		menuFuse = false;
	}
	
	public IEnumerator Fuse_WaitForFusePanel()
	{
		while(!menuFuse)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// lockedFuseMonsterByTutorial stays true until Post_Fuse_SelectIngridientSlot.
	/// </summary>
	public void Pre_Fuse_SelectIngridientSlot()
	{
		HideMask(30);
		ShowMask(31);
		lockedFuseMonsterByTutorial = true;
	}

	/// <summary>
	/// Also clears SelectingIngredient, so this must run before Fuse_WaitForSelectIngredient or an
	/// older true would end that wait at once.
	/// </summary>
	public void Post_Fuse_SelectIngridientSlot()
	{
		lockedFuseMonsterByTutorial = false;
		SelectingIngredient = false;
	}
	
	public IEnumerator Fuse_WaitForSelectIngredient()
	{
		while(!SelectingIngredient)
		{
			yield return null;
		}
	}
	
	public void Pre_Fuse_SelectIngridient()
	{
		HideMask(31);
		ShowMask(32);
		menuFuse = false;
	}
	
	public void Pre_Fuse_Fuse()
	{
		m_maskObject.raycastTarget = true;
		HideMask(32);
		ShowMask(33);
		Fused = false;
	}

	public void Post_Fuse_Fuse()
	{
		m_maskObject.raycastTarget = false;
	}
	
	/// <summary>
	/// After Fused is set, the mission lock and mask 33 are cleared, and the wait continues while
	/// the fuse animation is still playing.
	/// </summary>
	public IEnumerator Fuse_WaitForFuse()
	{
		while(!Fused)
		{
			yield return null;
		}
		lockSwitchBySelectMissionTwo = false;
		HideMask(33);
		while(animScript_Fuse.animating)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Tutorial 4 is marked finished here; Post_Fuse_Finish starts tutorial 5.
	/// </summary>
	public void Pre_Fuse_Finish()
	{
		m_maskObject.raycastTarget = true;
		FinishTutorial(4);
	}
	
	public void Post_Fuse_Finish()
	{
		HideTutorial();
		Initializetutorial(5);
	}
	#endregion

	#region Evolve

	public void Pre_Evolve_Intro()
	{
		m_maskObject.raycastTarget = true;
		ShowMask(20);
	}
	
	/// <summary>
	/// Raycasts go off and menuEvolve is cleared for Evolve_WaitForEvolveScreen.
	/// </summary>
	public void Post_Evolve_Intro()
	{
		m_maskObject.raycastTarget = false;
		menuEvolve = false;
	}
	
	public IEnumerator Evolve_WaitForEvolveScreen()
	{
		while(!menuEvolve)
		{
			yield return null;
		}
	}
	
	public void Pre_Evolve_Finish()
	{
		HideMask(20);
		ShowMask(5);
		m_isGoingToMainMenu = false;
	}
	
	/// <summary>
	/// After the continue press this hides mask 5, finishes tutorial 5 and starts tutorial 6.
	/// </summary>
	public IEnumerator Evolve_WaitForMainMenu()
	{
		while(!m_isGoingToMainMenu)
		{
			yield return null;
		}
		HideMask(5);
		HideTutorial();
		FinishTutorial(5);
		Initializetutorial(6);
	}

	#endregion

	#region End
	/// <summary>
	/// Finishes the last tutorial, releases every cached mask and persists overall completion,
	/// after which CanRunTutorial returns false for any index.
	/// </summary>
	public void Post_Map_FinishTutorial()
	{
		HideTutorial();
		FinishTutorial(6);
		UnloadAllMask();
		TutorialCompleted = true;
	}
	#endregion
}
