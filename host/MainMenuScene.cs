/*
 * Builds the "MainMenu" scene by creating objects through Host.Build, adding the game's components
 * and filling their fields and button listeners. Build adds a camera on every load, but it makes
 * the persistent root (managers, canvas, pages, popups, tutorial) only when no UnitManager
 * instance exists yet. The static fields are shared state: Build and its helpers set them and read
 * them, so call order matters. pages must exist before any Page call, missions before MissionInfo,
 * and BuildWorldMap must run before BuildTutorial. MainMenuPages.Build then adds further screens,
 * and a bottom-bar button is made only for each named page it finds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    using B = Host.Build;

    /// <summary>
    /// Builds the scene "MainMenu": a camera, and the root object (UnitManager's, kept over scene loads) holding
    /// the managers and the main-menu canvas: home screen, master choice, world map, missions, ally choice,
    /// tutorial, rewards summary, load screens and popups. MainMenuPages adds the unit, shop and other pages.
    /// </summary>
    public static class MainMenuScene
    {
        /// <summary>
        /// Shared by Build and the helpers below; they are set on the first build only and keep
        /// their values over later loads, when Build returns early.
        /// </summary>
        static Transform canvas;
        static ms_PageController pages;
        static menScript_mainMenu menu;
        static UnitManager units;
        static ConversationManager conversation;
        static ms_Missions missions;
        /// <summary>
        /// Set by BuildWorldMap and read by BuildTutorial, which is why the world map is built
        /// first.
        /// </summary>
        static GameObject tutorialChapter;

        /// <summary>
        /// Order matters throughout: objects that later lambdas or helpers read (pages, menu,
        /// missions, tutorialChapter) are assigned before the code that needs them.
        /// </summary>
        public static void Build()
        {
            // The camera belongs to the scene, not to the persistent root, so it is added on every
            // load, ahead of the early return.
            B.Add<Camera>("Main Camera").gameObject.tag = "MainCamera";
            if (UnitManager.Instance != null)
                return; // the root built at the first load lives on (DontDestroyOnLoad)

            GameObject root = B.Object("UnitManager");
            units = root.AddComponent<UnitManager>();
            MastersManager masters = root.AddComponent<MastersManager>();
            DatabaseManager database = root.AddComponent<DatabaseManager>();
            root.AddComponent<ServerManager>();
            root.AddComponent<LoadAssetBundles>();
            ms_BattleData battles = root.AddComponent<ms_BattleData>();
            root.AddComponent<NotificationManager>();
            ms_StaminaTracker stamina = root.AddComponent<ms_StaminaTracker>();
            ms_AdRewardTracker freeDiamond = root.AddComponent<ms_AdRewardTracker>();
            SocialManager social = root.AddComponent<SocialManager>();
            // One placeholder per gemType value, named by position: with n values the sprites are
            // "type_0" to "type_(n-1)", in the order Enum.GetValues gives.
            units.allTypes_sprites = B.Sprites("type_", Enum.GetValues(typeof(gemType)).Length);
            // CSVMap also makes an object for the file's trailing empty line; SkipLast(1) drops
            // it, so there is one icon sprite per real skill row.
            units.allSkills_sprites = new CSVMap(typeof(skillData)).loadCsvFromFile("unit&masterSkills").Cast<skillData>()
                .SkipLast(1).Select(skill => B.Sprite(skill.skill_icon)).ToList();

            // The canvas hangs under the root, so it lives as long as the root does.
            canvas = B.Object("Canvas", root.transform).transform;
            GameObject menuObject = B.Object("MainMenu", canvas);
            AudioSource music = menuObject.AddComponent<AudioSource>();
            music.clip = B.Clips("bgm_menu", 1)[0];
            menu = menuObject.AddComponent<menScript_mainMenu>();
            menuObject.AddComponent<menScript_switchMenu>();
            menu._audioSource = music;
            menu._sfxMenuClips = B.Clips("sfx_menu_", 7); // PlayAudio(0..6)
            // menu and units point at each other; both links are set here.
            menu.UNITmanager = units;
            units.MainMenu = menu;

            // pages must be assigned before the first Page call, which adds to pages.UIPages.
            pages = B.Add<ms_PageController>("PageController", canvas);
            pages.gameObject.AddComponent<menScript_switchMenu>();
            pages.MENUmanager = menu;
            menu.PAGEmanager = pages;

            // home screen ("menu_main"): menu bars, world map, missions, ally choice, rewards summary
            GameObject home = Page("menu_main", canvas);
            pages.HomeScreen_Main = home;
            // Bar returns the MoveTo; the same object is stored in pages and its transform is the
            // parent of the labels below.
            Transform upper = (pages.MenuUpper = Bar("MenuUpper", home.transform)).transform;
            Transform lower = (pages.MenuLower = Bar("MenuLower", home.transform)).transform;
            Transform currencies = (pages.MenuCurrencies = Bar("MenuCurrencies", home.transform)).transform;
            menu.UIL_PlayerName = B.Text("PlayerName", upper);
            menu.uiLabel_currentChapter = B.Text("CurrentChapter", upper);
            // The portrait sits inside an inactive "Leader" holder, so it stays hidden until that
            // holder is enabled.
            menu.uiPortrait_Leader = B.Image("LeaderPortrait", B.Object("Leader", upper, false).transform);
            masters.currentMasterImageLogo = B.Image("MasterLogo", upper);
            stamina.StaminaBar = B.Image("StaminaBar", upper);
            stamina.uiLabel_Stamina = B.Text("StaminaLabel", upper);
            menu.uiObj_Coins = B.Text("Coins", currencies);
            menu.uiObj_Diamonds = B.Text("Diamonds", currencies);
            freeDiamond.DiamondTimer = B.Text("DiamondTimer", currencies);
            freeDiamond.FreeDiamondButton = B.Image("FreeDiamondIcon", currencies);
            B.Button("LikeUs", upper, social.LikeUsOnFacebook);

            // The world map fills the chapter buttons and mission music of battles, so it needs
            // that component.
            GameObject worldMap = BuildWorldMap(home.transform, battles);
            // One object serves as both chapter fields.
            menu.uiObj_ChapterSelect = menu.uiObj_select_chapter = worldMap;
            GameObject missionsPage = BuildMissions(home.transform);
            menu.uiObj_select_mission = pages.menuPage_Missions = missionsPage;
            GameObject allyPage = B.Object("SelectAlly", home.transform, false);
            ms_Allies allies = allyPage.AddComponent<ms_Allies>();
            // Allies makes five ally buttons; each click passes its own uiScript_Button_Ally to
            // SetAlly.
            allies.PotentialAllies = Allies(allyPage.transform, ally => allies.SetAlly(ally));
            // missions was set by BuildMissions just above; the lambda reads it only at click
            // time.
            B.Button("Back", allyPage.transform, () => { menu.ClosePopup(allyPage); missions.OpenScreensFromAlly(); });
            pages.menuPage_selectAlly = allyPage;
            // rewards is used further down by the Facebook button, the Got-diamond popup and the
            // world-map bottom button.
            ms_Rewards rewards = BuildRewards(home.transform);

            // pages outside the home screen
            BuildMasterSelect(database);
            B.Button("Play", Page("GameLogoSplash", canvas).transform, pages.TitleOption_Play);
            Page("NewUser", canvas); // MainMenuPages puts the register form on it
            // Both popups get the default Close, which calls menu.ClosePopup on the popup itself.
            GameObject noGems = Page("NomoregemsPopup", canvas), noCoins = Page("NomoreCoinsPopup", canvas);
            Popup(noGems, "Not enough diamonds", null, ("BuyDiamonds", () => pages.ShowStore_Diamonds(noGems)));
            // The free-diamond button on the no-gems popup starts inactive.
            freeDiamond.PopInsufficient_FreeDiamond = B.Button("FreeDiamond", noGems.transform, freeDiamond.ShowFreeDiamondVideo, false);
            Popup(noCoins, "Not enough coins", null, ("Shop", () => pages.ShowStore_Diamonds(noCoins)));

            // popups
            stamina.uiPopup_Stamina = Popup(B.Object("StaminaPopup", canvas, false), "Not enough stamina", stamina.CloseStaminaPopup, ("Refill", stamina.BuyStamina));
            stamina.uiPop_Restored = Popup(B.Object("StaminaRestoredPopup", canvas, false), "Stamina restored", null);
            rewards.uiPopup_GotDiamond = Popup(B.Object("GotDiamondPopup", canvas, false), "You got diamonds!", null);
            // the Facebook login button calls back OnLoginSuccessFB; at start the game logs in again if it did before
            B.Button("ConnectFacebook", upper, () => Facebook.FB.LogIn(rewards.OnLoginSuccessFB));
            // Runs during the build, so a returning Facebook user is logged in as soon as the
            // first menu load happens.
            rewards.AutomaticLoginFB();
            menScript_Popup confirm = B.Add<menScript_Popup>("ConfirmPopup", canvas, false);
            confirm.Message = B.Text("Message", confirm.transform);
            // CloseConfirm gets 1 for Yes and 0 for No.
            B.Button("Yes", confirm.transform, () => menu.CloseConfirm(1));
            confirm.buttonNo = B.Button("No", confirm.transform, () => menu.CloseConfirm(0)).gameObject;
            Toggle dontAsk = B.Add<Toggle>("DontAskAgain", confirm.transform);
            // Only switching the toggle on has an effect; switching it off again does nothing.
            dontAsk.onValueChanged.AddListener(on => { if (on) confirm.HideForever(); });
            confirm.promptHide = dontAsk.gameObject;
            menu.uiPopup_Confirm = confirm;
            // The buy-diamonds popup lives under this inactive layer, so it stays hidden until the
            // layer is shown.
            menu.uiObj_select_mainmenu = B.Object("BuyDiamondsLayer", canvas, false);
            // Declared before the popup so the close lambda captures the variable; it is assigned
            // after Popup has made "Close", and the lambda reads it only at click time.
            menScript_switchMenu gemsBack = null;
            GameObject buyGems = Popup(B.Object("BuyDiamondsPopup", menu.uiObj_select_mainmenu.transform, false), "Buy diamonds to continue",
                () => menu.OnCloseBuyGems(gemsBack), ("Shop", () => pages.ShowStore_Diamonds(menu.uiPopup_Diamonds)));
            menu.uiPopup_Diamonds = buyGems;
            // Find("Close") always succeeds, because Popup always adds a child with that name.
            gemsBack = buyGems.transform.Find("Close").gameObject.AddComponent<menScript_switchMenu>();

            // BuildTutorial reads tutorialChapter, which BuildWorldMap set above.
            BuildTutorial();
            // one load screen (shown at load) serves as the connecting screen too: a second uiScript_LoadScreen would take over its static self
            uiScript_LoadScreen loading = B.Add<uiScript_LoadScreen>("LoadScreen", canvas);
            loading.icon = B.Image("Icon", loading.transform);
            loading.images = B.Sprites("loading_", 4); // OnShow loops forever with fewer than 2
            loading.Label = B.Text("Label", loading.transform);
            pages.uiScreen_connecting = loading.gameObject;

            // MenuScreens lists the world map, missions and ally pages first, then every screen
            // MainMenuPages returns, in its order.
            GameObject[] screens = MainMenuPages.Build(canvas, pages, menu, units);
            pages.MenuScreens = new[] { worldMap, missionsPage, allyPage }.Concat(screens).ToArray();
            // A name with no page in UIPages gets no bottom-bar button at all.
            foreach (string name in new[] { "WorldMap", "Characters", "Manage", "Summon", "Shop", "Settings" })
            {
                GameObject screen = pages.UIPages.Find(page => page.pageName == name)?.pageObject;
                if (screen == null)
                    continue;
                Button open = B.Button("Menu_" + name, lower);
                menScript_switchMenu opens = open.gameObject.AddComponent<menScript_switchMenu>();
                opens.menuToEnable = screen;
                // the map button goes back to the chapters the rewards summary's way (ms_Rewards.GotoMainMenu, which also
                // ends the tutorial's "back to the map" waits: select team, evolve), then switches to the map
                if (name == "WorldMap")
                    open.onClick.AddListener(rewards.GotoMainMenu);
                // Each button enables its page through its own menScript_switchMenu.
                open.onClick.AddListener(opens.Switch);
            }
            // If MainMenuPages set no diamond shop page, the shop's free-diamond button goes on
            // the currencies bar instead.
            Transform store = pages.menuPage_ShopDiamonds != null ? pages.menuPage_ShopDiamonds.transform : currencies;
            freeDiamond.ShopFreeDiamondButton = B.Button("FreeDiamond", store, freeDiamond.ShowFreeDiamondVideo, false);
        }

        /// <summary>An inactive page registered in ms_PageController.UIPages under its object's name.</summary>
        static GameObject Page(string name, Transform parent)
        {
            // Pages start inactive; only pageObject is filled in on the UIPage entry.
            GameObject page = B.Object(name, parent, false);
            pages.UIPages.Add(new ms_PageController.UIPage { pageObject = page });
            return page;
        }

        /// <summary>An inactive popup with a message, its buttons, and "Close" (ClosePopup when no close is given).</summary>
        static GameObject Popup(GameObject popup, string message, UnityAction close, params (string label, UnityAction click)[] buttons)
        {
            // A popup's children come in this order: the message, then each given button in
            // argument order, then "Close" last.
            B.Text("Message", popup.transform, message);
            foreach ((string label, UnityAction click) in buttons)
                B.Button(label, popup.transform, click);
            // The default close captures this popup and reads menu at click time.
            B.Button("Close", popup.transform, close ?? (() => menu.ClosePopup(popup)));
            return popup;
        }

        /// <summary>A menu bar that slides in and out (HideMenus/ShowMenus enable it).</summary>
        static MoveTo Bar(string name, Transform parent)
        {
            MoveTo bar = B.Add<MoveTo>(name, parent);
            // A linear 0-to-1 curve over 0.3 seconds; the component starts disabled, so nothing
            // moves until it is enabled.
            bar.Curve = AnimationCurve.Linear(0, 0, 1, 1);
            bar.Duration = 0.3f;
            bar.enabled = false;
            return bar;
        }

        static uiScript_Button_Ally[] Allies(Transform parent, Action<uiScript_Button_Ally> pick)
        {
            // Five buttons, Ally0 to Ally4. The label is the "Text" child that Build.Button makes,
            // and each click passes that button's ally component to pick. This lets the ally page
            // (SetAlly) and the tutorial (Tut_StartMission2) share the same builder.
            return Enumerable.Range(0, 5).Select(i =>
            {
                Button button = B.Button("Ally" + i, parent);
                uiScript_Button_Ally ally = button.gameObject.AddComponent<uiScript_Button_Ally>();
                ally.UIL_Name = button.transform.Find("Text").GetComponent<Text>();
                ally.UII_Master = B.Image("Master", button.transform);
                ally.UII_Unit = B.Image("Unit", button.transform);
                button.onClick.AddListener(() => pick(ally));
                return ally;
            }).ToArray();
        }

        static List<battleData> Battles(string file)
        {
            ArrayList rows = new CSVMap(typeof(battleData)).loadCsvFromFile(file);
            // Drops the object CSVMap made from the file's trailing empty line.
            rows.RemoveAt(rows.Count - 1);
            return rows.Cast<battleData>().ToList();
        }

        /// <summary>The page "WorldMap": its "Map" holds a button per campaign chapter, and last the tutorial mission point.</summary>
        static GameObject BuildWorldMap(Transform home, ms_BattleData battles)
        {
            GameObject page = Page("WorldMap", home);
            WorldMapDragger map = B.Add<WorldMapDragger>("Map", page.transform);
            // Shared by the Chapters local function and the tutorial point, so positions run on
            // across main chapters, side chapters and the point.
            float x = 0;
            List<battleData> main = Battles("battleFormat_MainMissions"), side = Battles("battleFormat_SideMissions");
            // One button per distinct ChapterID, in first-appearance order. The x += 300 inside
            // runs when ToList does, so the call order below decides positions: with 3 main and 2
            // side chapters, main buttons sit at 300, 600 and 900, side buttons at 1200 and 1500,
            // and the point at 1800.
            List<buttonChapter> Chapters(List<battleData> rows, string kind) => rows.Select(row => row.ChapterID).Distinct().Select(id =>
            {
                Button button = B.Button(kind + "Chapter" + id, map.transform);
                button.GetComponent<RectTransform>().anchoredPosition = new Vector2(x += 300, 0);
                buttonChapter chapter = button.gameObject.AddComponent<buttonChapter>();
                chapter.labelNumber = button.transform.Find("Text").GetComponent<Text>();
                chapter.labelNumber.text = id.ToString();
                chapter.icon_new = button.GetComponent<Image>();
                chapter.isMain = kind == "Main";
                chapter.m_map = map;
                chapter.m_newMission = B.Sprite("chapter_new");
                chapter.m_noNewMission = B.Sprite("chapter_done");
                return chapter;
            }).ToList();
            battles.campaignMainButtons = Chapters(main, "Main");
            battles.campaignSideButtons = Chapters(side, "Side");
            // Collects the Bgm and bossBgm names of all three mission tables, including the
            // tutorial one. Distinct keeps one placeholder clip per name, however many missions
            // share it.
            battles.MissionBgm = main.Concat(side).Concat(Battles("TutorialFormat_Missions")).SelectMany(row => new[] { row.Bgm, row.bossBgm })
                .Distinct().Select(name => AudioClip.Create(name, 1, 1, 44100, false)).ToList();

            Image point = B.Image("TutorialMissionPoint", map.transform, false);
            point.GetComponent<RectTransform>().anchoredPosition = new Vector2(x += 300, 0);
            map.defaultPosition = Vector2.zero;
            // The negation of the point's x: with the example above, the point sits at (1800, 0)
            // and this value is (-1800, 0).
            map.tutorialMissionPoint = new Vector2(-x, 0);
            // A lambda rather than a method group, because conversation is only created later in
            // BuildTutorial; the lambda reads it at click time.
            tutorialChapter = B.Button("TutorialChapter", point.transform, () => conversation.Tut_OpenMissions(), false).gameObject;
            return page;
        }

        /// <summary>The missions page (ms_Missions): chapter, mission list, mission info screens.</summary>
        static GameObject BuildMissions(Transform home)
        {
            // missions must be set here before MissionButton and MissionInfo run, since their
            // handlers use it.
            missions = B.Add<ms_Missions>("Missions", home, false);
            Transform page = missions.transform;
            missions.ChapterName = B.Text("ChapterName", page);
            missions.WorldName = B.Text("WorldName", page);
            // The chapter list starts active and the mission list inactive, each holding its own
            // template.
            missions.chapters = B.Object("Chapters", page);
            missions.missions = B.Object("MissionList", page, false);
            missions.ChapterButton = MissionButton("ChapterButton", missions.chapters.transform);
            missions.MissionButton = MissionButton("MissionButton", missions.missions.transform);
            missions.m_missionCompleted = B.Sprite("mission_completed");
            missions.m_missionFailed = B.Sprite("mission_failed");
            missions.mainmission = MissionInfo("MainMission", page);
            missions.sidemission = MissionInfo("SideMission", page);
            B.Button("Back", page, missions.Back);
            B.Button("Close", page, missions.Close);
            return missions.gameObject;
        }

        /// <summary>An inactive template (ms_Missions instantiates it); each copy's click goes to ms_Missions.ProcessButton(that copy).</summary>
        static GameObject MissionButton(string name, Transform parent)
        {
            Button button = B.Button(name, parent, null, false);
            ms_MissionButton mission = button.gameObject.AddComponent<ms_MissionButton>();
            mission.myButton = button;
            // The background is the Image that Build.Button puts on the button itself.
            mission.m_background = button.GetComponent<Image>();
            mission.missionIcon = B.Image("Icon", button.transform);
            mission.chapterName = B.Text("Name", button.transform);
            mission.Stamina = B.Text("Stamina", button.transform);
            mission.difficult = B.Text("Difficulty", button.transform);
            mission.rewards = B.Text("Rewards", button.transform);
            PrefabClick.Bind<ms_MissionButton>(button, copy => missions.ProcessButton(copy));
            return button.gameObject;
        }

        static StartMissionScreen MissionInfo(string name, Transform parent)
        {
            StartMissionScreen info = B.Add<StartMissionScreen>(name, parent, false);
            Transform screen = info.transform;
            info.chapterName = B.Text("ChapterName", screen);
            info.missionName = B.Text("MissionName", screen);
            info.staminaCost = B.Text("StaminaCost", screen);
            info.bossIcon = B.Image("BossIcon", screen);
            info.rewardsIcon = B.Image("RewardsIcon", screen);
            // One inactive image per gemType name, in the order Enum.GetNames gives.
            info.creepTypes = Enum.GetNames(typeof(gemType)).Select(type => B.Image(type, screen, false).gameObject).ToArray();
            info.startButton = B.Button("Start", screen);
            // The previous-mission template is inactive, inside an active "PreviousMissions"
            // holder.
            MissionInfoLabel previous = B.Add<MissionInfoLabel>("PreviousMission", B.Object("PreviousMissions", screen).transform, false);
            previous.selectBattle = B.Button("Select", previous.transform);
            previous.bossIcon = B.Image("BossIcon", previous.transform);
            previous.missionName = B.Text("Name", previous.transform);
            info.previousMissionPrefab = previous.gameObject;
            // missions is already set when BuildMissions calls this, so the method group has a
            // target.
            B.Button("Back", screen, missions.Back);
            return info;
        }

        /// <summary>The rewards summary (ms_Rewards) with its level-up popups and found-units list.</summary>
        static ms_Rewards BuildRewards(Transform home)
        {
            ms_Rewards rewards = B.Add<ms_Rewards>("Summary", home, false);
            Transform summary = rewards.transform;
            // The summary object is also registered as the page controller's summary menu.
            pages.uiMenu_Summary = rewards.gameObject;
            rewards.UNITmanager = units;
            rewards.uiObj_mainMenu = home.gameObject;
            // Five inactive "FoundReward" holders, each with an "Icon" image; the array holds the
            // images, not the holders.
            rewards.uiObj_foundRewards = Enumerable.Range(0, 5).Select(i => B.Image("Icon", B.Object("FoundReward" + i, summary, false).transform)).ToArray();
            rewards.uiText_MissionName = B.Text("MissionName", summary);
            rewards.uiText_CoinsFound = B.Text("CoinsFound", summary);
            rewards.uiText_ExpEarned = B.Text("ExpEarned", summary);
            rewards.uiText_CurrentLevel = B.Text("CurrentLevel", summary);
            rewards.ExpBar = B.Image("ExpBar", summary);
            rewards.uiBar_experienceBar = B.Image("ExperienceBar", summary);
            rewards.foundUnitsList_ContentArea = B.Object("FoundUnits", summary).GetComponent<RectTransform>();
            // The unit card is the object Engine.CreatePrefab returns; its Image and label are
            // added here.
            GameObject unitButton = B.Prefab("UnitButton");
            ms_te_changeUnit card = unitButton.AddComponent<ms_te_changeUnit>();
            card.image = unitButton.AddComponent<Image>();
            card.label = B.Text("Label", unitButton.transform);
            rewards.UnitButton = unitButton;
            rewards.bttnContinue = B.Button("Continue", summary, rewards.GotoMainMenu).gameObject;
            // Continue runs GotoMainMenu and then ShowVideoAd, in the order the listeners were
            // added.
            rewards.bttnContinue.GetComponent<Button>().onClick.AddListener(rewards.ShowVideoAd);
            rewards.uiPopup_Levelup = Popup(B.Object("LevelUpPopup", summary, false), "Level up!", null);
            rewards.uiPopup_InventorySpace = Popup(B.Object("InventorySpacePopup", summary, false), "Your inventory is full", null, ("Discard", rewards.DiscardUnits));
            // Both unit popups use the same builder and differ only by object name.
            rewards.uiPopup_LevelupUnit = UnitPopup("UnitLevelUpPopup", summary);
            rewards.uiPopup_LevelupUnitMax = UnitPopup("UnitMaxLevelPopup", summary);
            return rewards;
        }

        static ms_vu_PopUp UnitPopup(string name, Transform parent)
        {
            // Popup adds the message and Close first; the ms_vu_PopUp component then goes on the
            // same object.
            ms_vu_PopUp popup = Popup(B.Object(name, parent, false), "Level up!", null).AddComponent<ms_vu_PopUp>();
            popup.UNITmanager = units;
            popup.Portrait = B.Image("Portrait", popup.transform);
            popup.Name = B.Text("Name", popup.transform);
            popup.Level = B.Text("Level", popup.transform);
            popup.HP = B.Text("HP", popup.transform);
            popup.ATT = B.Text("ATT", popup.transform);
            return popup;
        }

        /// <summary>The page "SelectMastersScreen" with its type and male/female panels; SelectMasterScreen sits on an object active at load.</summary>
        static void BuildMasterSelect(DatabaseManager database)
        {
            GameObject page = Page("SelectMastersScreen", canvas);
            pages.menuPage_ChooseHero = page;
            // This object sits directly on the canvas and is active, apart from the inactive page
            // it controls.
            SelectMasterScreen select = B.Add<SelectMasterScreen>("SelectMaster", canvas);
            select.databaseManager = database;
            // Both panels start inactive; none of these buttons get listeners here.
            Transform types = (select.selectTypePanel = B.Object("SelectType", page.transform, false)).transform;
            Transform sexes = (select.selectCharacterPanel = B.Object("SelectCharacter", page.transform, false)).transform;
            select.fireTypeButton = B.Button("Fire", types);
            select.waterTypeButton = B.Button("Water", types);
            select.earthTypeButton = B.Button("Earth", types);
            select.darknessTypeButton = B.Button("Darkness", types);
            select.lightTypeButton = B.Button("Light", types);
            select.charaterMaleButton = B.Button("Male", sexes);
            select.charaterFemaleButton = B.Button("Female", sexes);
            select.characterMaleLogo = B.Image("MaleLogo", sexes);
            select.characterFemaleLogo = B.Image("FemaleLogo", sexes);
            select.characterTypeImageMale = B.Image("MaleType", sexes);
            select.characterTypeImageFemale = B.Image("FemaleType", sexes);
        }

        /// <summary>ConversationManager (active at load; its Awake hides it) with the seven tutorials, Naomi, speech, mask and tutorial choices.</summary>
        static void BuildTutorial()
        {
            GameObject guide = B.Object("ConversationManager", canvas);
            conversation = guide.AddComponent<ConversationManager>();
            // Seven Tutorial components on one object, numbered 0 to 6 in the order they are
            // added.
            for (int i = 0; i < 7; i++)
                guide.AddComponent<Tutorial>().TutorialNumber = i;
            guide.AddComponent<menScript_switchMenu>();
            avatar_naomi naomi = B.Add<avatar_naomi>("Naomi", guide.transform, false);
            naomi.Avatar = B.Image("Avatar", naomi.transform);
            naomi.Blinking = B.Sprites("naomi_blinking_", 3);
            naomi.Smiling = B.Sprites("naomi_smiling_", 3);
            naomi.Shouting = B.Sprites("naomi_shouting_", 3);
            naomi.Winking = B.Sprites("naomi_winking_", 3);
            GameObject speech = B.Object("SpeechArea", guide.transform, false);
            // These fields are private, so they are set by reflection; a wrong name throws
            // MissingFieldException during the build.
            B.Inspector(conversation, "Naomi", naomi);
            B.Inspector(conversation, "SpeechArea", speech);
            B.Inspector(conversation, "convo_message", B.Text("Message", speech.transform));
            B.Inspector(conversation, "m_maskObject", B.Image("Mask", guide.transform, false));
            // Reads the button BuildWorldMap made, which is why that method runs earlier in Build.
            conversation.TutorialChapter = tutorialChapter;
            conversation.TutorialSelection = B.Object("TutorialSelection", guide.transform, false);
            B.Button("TutorialMission", conversation.TutorialSelection.transform, conversation.Tut_ChooseAlly);
            conversation.TutAllySelection = B.Object("TutAllySelection", guide.transform, false);
            conversation.TutAllies = conversation.TutAllySelection.AddComponent<ms_Allies>();
            // The tutorial's ally buttons pass the picked ally to Tut_StartMission2 instead of
            // SetAlly.
            conversation.TutAllies.PotentialAllies = Allies(conversation.TutAllySelection.transform, ally => conversation.Tut_StartMission2(ally));
        }
    }
}
