/*
 * Central menu navigator. Awake sets a static self. ChangePageTo finds pages by GameObject name in
 * UIPages, hides the current one, records it as previousPage and shows the new one. When the main
 * menu scene loads, a coroutine waits for authentication. If a hero is assigned, it shows either
 * the reward summary or the home screen, plus daily rewards when due. The class also slides the
 * upper, lower and currency bars through MoveTo targets and clears a preview unit after a short
 * hold.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class ms_PageController : MonoBehaviour {

	/// <summary>
	/// Set to true when the connecting screen is hidden; nothing in this class sets it back.
	/// </summary>
	public static bool enable_connectingScreen = false;

	public MoveTo MenuUpper;
	public MoveTo MenuLower;
	public MoveTo MenuCurrencies;

    public static ms_PageController self;

	public GameObject[] MenuScreens;

	public menScript_mainMenu MENUmanager;

	public GameObject uiMenu_Summary;

	public GameObject HomeScreen_Main;
	public GameObject menuPage_Missions;
	public GameObject menuPage_ChooseHero;

	public GameObject menuPage_TeamManage;

	public GameObject menuPage_FUSE;
	public GameObject menuPage_EVOLVE;
	public GameObject menuPage_viewUnits;

	public GameObject menuPage_selectAlly;

	public GameObject menuPage_ShopDiamonds;

	public GameObject uiScreen_connecting;

	public GameObject unitNameScreen;

	public DailyRewards menuPage_DailyRewards;
	/// <summary>
	/// Cleared by Update about 0.3 seconds after it is set.
	/// </summary>
	public static monsterUnit PreviewUnit;
	private float ViewUnitHoldTime = 0.0f;
	public UnitScreen unitScreen;
	public menScript_FuseUnits fuseUnits;
	public menScript_EvolveUnits evolveUnits;

	public List<UIPage> UIPages = new List<UIPage>();
	public UIPage currentPage;
	public UIPage previousPage;

	[System.Serializable]
	public class UIPage{
		public string pageName{get{
				if(pageObject == null) return string.Empty;
				return pageObject.name;
			}}
		public GameObject pageObject;
		public GameObject currentLocalPage;
		public GameObject previousLocalPage;
	}


    private void Awake()
    {
        self = this;
    }

    private void Start()
    {
		// Start also runs the handler for the scene that is already active.
		OnLevelFinishedLoading(SceneManager.GetActiveScene(), LoadSceneMode.Single);
    }

    private void OnEnable()
    {
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    public IEnumerator LoadLevelDelay(string l)
    {
        // Shows the loading overlay for 0.5 seconds, loads the scene, then hides the overlay after
        // another 0.5 seconds.
        uiScript_LoadScreen.self.Show("Please wait...");
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(l);
        yield return new WaitForSeconds(0.5f);
        uiScript_LoadScreen.self.Hide();
    }

    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
		// Only the scene named "MainMenu" triggers the setup.
		if (scene.name != "MainMenu") return;
		StartCoroutine (OnFrameDelayedLevelLoad());
    }


	private IEnumerator OnFrameDelayedLevelLoad(){

		// Polls each frame until the user is authenticated; without an assigned hero nothing more
		// is shown.
		while (!DatabaseManager.UserAuthenticated) {
			yield return null;
		}

		if (!DatabaseManager.HeroAssigned)
			yield break;

		// Pending rewards come first: the main page plus the reward summary. Otherwise a video ad
		// may play and the home screen opens.
		if (ms_Rewards.ShowRewards) {
			ChangePageTo ("menu_main");
			uiMenu_Summary.SetActive (true);

		} else {

			if (ms_Rewards.CountAds)
				ms_Rewards.ShowVideo ();

			HomeScreen_Main.SetActive (true);

			string rewardDate;
			DatabaseManager.currentUser.GetProperty ("RewardDate", out rewardDate);
			// The stored RewardDate is parsed, and the daily reward page opens once server time
			// has reached it; DateTime.Parse throws on a string it cannot read.
			if (System.DateTime.Parse (rewardDate) <= ServerCommunication.CurrentDateTime)
				menuPage_DailyRewards.init ();
		}
	}

	public void TitleOption_Play()
	{
		ChangePageTo("SelectMastersScreen");
		SelectMasterScreen.Instance.Draw();
	}

	/// <summary>
	/// Order: sound, hide the old page, mark the tutorial done when leaving "NewUser", then record
	/// previousPage and show the target. Needs a non-null currentPage and a screenName that matches
	/// an entry in UIPages.
	/// </summary>
	public void ChangePageTo(string screenName)
	{
		menScript_mainMenu.self.PlayAudio(1);
		if (currentPage != null && currentPage.pageObject != null)
		{
			currentPage.pageObject.SetActive(false);
		}
		if (currentPage.pageName == "NewUser")
		{
			ConversationManager.TutorialCompleted = true;
		}
        // Going to ChangeMaster slides the upper and lower bars away but keeps the currency bar.
        if (screenName == "ChangeMaster")
            HideMenus(false);

		previousPage = currentPage;
		currentPage = UIPages.Find(page=>page.pageName == screenName);
		currentPage.pageObject.SetActive (true);
	}

	/// <summary>
	/// Shows newPage and hides every other entry of MenuScreens; newPage does not need to be in the
	/// array.
	/// </summary>
	public void ChangeHomeScreen (GameObject newPage)
	{
		menScript_mainMenu.self.PlayAudio(1);
		newPage.SetActive(true);
		for (int i = 0; i < MenuScreens.Length; i++)
		{
			if (MenuScreens[i] != newPage)
				MenuScreens[i].SetActive(false);
		}
	}

	public void ShowConnectingScreen()
	{
		uiScreen_connecting.SetActive(true);
		uiScreen_connecting.GetComponent<uiScript_LoadScreen>().Show(string.Empty);
	}

	public void HideConnectingScreen()
	{
		uiScreen_connecting.GetComponent<uiScript_LoadScreen>().Hide();
		uiScreen_connecting.SetActive(false);
		enable_connectingScreen = true;
	}

	/// <summary>
	/// Closes fuse and evolve, then returns to the rewards screen, the unit viewer or team
	/// management, depending on game state and inventory mode.
	/// </summary>
	public void CloseRewardPopup()
	{
		menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);
		menuPage_FUSE.SetActive(false);
		menuPage_EVOLVE.SetActive(false);

		if (GlobalVals.currentGameState == GameState.Rewards)
			ms_Rewards.Instance.gameObject.SetActive(true);
		else {
			if (GlobalVals.current_inventoryMode == inventoryMode.Viewing)
				menuPage_viewUnits.SetActive (true);
			else
				menuPage_TeamManage.SetActive (true);
		}
	}

	public void ShowStore_Diamonds(GameObject men)
	{
		men.SetActive(false);
		menuPage_ShopDiamonds.SetActive(true);
	}


	void Update()
	{
		// The preview lasts while accumulated frame time stays at or below 0.3 seconds; the timer
		// resets whenever no unit is set.
		if (PreviewUnit != null) {
			ViewUnitHoldTime += Time.deltaTime;
			if (ViewUnitHoldTime > 0.3f) {
				PreviewUnit = null;
				ViewUnitHoldTime = 0.0f;
			}
		}else{
			ViewUnitHoldTime = 0.0f;
		}
	}

    /// <summary>
    /// Sends the upper bar to y 500 and the lower bar to y -500 and enables their movement; the
    /// currency bar moves only when hideCurrecies is true.
    /// </summary>
    public void HideMenus(bool hideCurrecies = true)
    {
        MenuUpper.To = new Vector3(0, 500, 0);
        MenuLower.To = new Vector3(0, -500, 0);
        MenuUpper.enabled = true;
        MenuLower.enabled = true;
        if (hideCurrecies)
        {
            MenuCurrencies.To = new Vector3(0, 500, 0);
            MenuCurrencies.enabled = true;
        }
    }

    /// <summary>
    /// Returns the targets to zero; the currency bar again moves only when the flag is true.
    /// </summary>
    public void ShowMenus(bool hideCurrecies = true)
    {
        MenuUpper.To = new Vector3(0, 0, 0);
        MenuLower.To = new Vector3(0, 0, 0);
        if (hideCurrecies)
        {
            MenuCurrencies.To = new Vector3(0, 0, 0);
            MenuCurrencies.enabled = true;
        }
        MenuUpper.enabled = true;
        MenuLower.enabled = true;
    }
}
