/*
 * Builds the main-menu pages in code and registers them with the page controller. Build first
 * stores the canvas, controller, menu and unit manager in static fields that every helper reads,
 * so it must run before any other member. Its call order matters: the characters page comes first
 * because the unit screen, fuse and evolve pages switch back to it. The Manage page object is
 * created before the units list so the list's Back button can target it, and it is filled only
 * once team edit exists. Pages made through Page are collected and returned. PrefabClick lets a
 * prefab's copies each run a click against their own script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    using B = Host.Build;

    /// <summary>
    /// The unit, shop and other pages of the scene "MainMenu", under its canvas: characters (team slots, drag and
    /// drop), the unit screen with its sell popup, fuse, evolve, the units list with its popups, team edit, manage,
    /// summon, increase inventory, shop and diamonds store, masters, settings, daily rewards and the register form.
    /// </summary>
    public static class MainMenuPages
    {
        /// <summary>
        /// These fields are set at the start of Build and stay set after it returns. Lambdas added
        /// during the build read them at click time.
        /// </summary>
        static Transform canvas;
        static ms_PageController pages;
        static menScript_mainMenu menu;
        static UnitManager units;
        static List<GameObject> screens;

        /// <summary>Builds the pages and returns those that belong in ms_PageController.MenuScreens.</summary>
        public static GameObject[] Build(Transform canvas, ms_PageController pages, menScript_mainMenu mainMenu, UnitManager unitManager)
        {
            // Must come first, because every helper called below reads these fields.
            MainMenuPages.canvas = canvas;
            MainMenuPages.pages = pages;
            menu = mainMenu;
            units = unitManager;
            // A new list per call, so each Build returns only its own pages.
            screens = new List<GameObject>();

            // Built first: the unit screen, fuse and evolve pages all take this object as a switch
            // target.
            GameObject charactersPage = BuildCharacters().gameObject;
            UnitScreen unitScreen = BuildUnitScreen(charactersPage);
            menScript_FuseUnits fuse = BuildFuse(charactersPage, unitScreen.gameObject);
            menScript_EvolveUnits evolve = BuildEvolve(charactersPage);
            // Created empty here so BuildUnitsList can aim its Back at it; BuildManage fills it
            // after team edit exists.
            GameObject managePage = Page("Manage");
            menScript_ViewUnits view = BuildUnitsList(fuse, evolve, managePage);
            menScript_TeamEdit team = BuildTeamEdit(view);
            BuildManage(managePage, view, team.gameObject);
            // The summon page is returned so the inventory page's Back can switch to it.
            BuildIncreaseInventory(BuildSummon());
            BuildShop(BuildBuyGems());
            BuildMasters();
            BuildSettings();
            BuildDailyRewards();
            BuildRegister();

            // One chained assignment gives the same characters page to three fields.
            pages.menuPage_TeamManage = menu.characterScreen = fuse.characterScreen = charactersPage;
            pages.unitScreen = unitScreen;
            pages.unitNameScreen = unitScreen.gameObject;
            pages.fuseUnits = fuse;
            pages.menuPage_FUSE = fuse.gameObject;
            pages.evolveUnits = evolve;
            pages.menuPage_EVOLVE = evolve.gameObject;
            // Takes the parent of the object holding menScript_ViewUnits, not that object itself.
            pages.menuPage_viewUnits = view.transform.parent.gameObject;
            // Pages in creation order. A "NewUser" page created by BuildRegister is not included,
            // because it does not pass through Page.
            return screens.ToArray();
        }

        /// <summary>An inactive page under the canvas, registered in UIPages under its name and kept for MenuScreens.</summary>
        static GameObject Page(string name)
        {
            // The UIPage entry gets only its pageObject here. The same object is both registered
            // with the controller and collected for the returned array.
            GameObject page = B.Object(name, canvas, false);
            pages.UIPages.Add(new ms_PageController.UIPage { pageObject = page });
            screens.Add(page);
            return page;
        }

        static GameObject PageObject(string name)
        {
            // Matches on pageName. If no entry matches, Find returns null and the ?. operator
            // turns that into a null result instead of throwing.
            return pages.UIPages.Find(page => page.pageName == name)?.pageObject;
        }

        static menScript_switchMenu Switcher(GameObject go, GameObject toEnable, GameObject toDisable)
        {
            // Only adds and configures the component; it hooks no event. Whoever calls Switch
            // decides when the pages change.
            menScript_switchMenu switcher = go.AddComponent<menScript_switchMenu>();
            switcher.menuToEnable = toEnable;
            switcher.menuToDisable = toDisable;
            return switcher;
        }

        /// <summary>A button whose menScript_switchMenu turns toDisable off and toEnable on (after first, if given).</summary>
        static Button Switch(string name, Transform parent, GameObject toEnable, GameObject toDisable, UnityAction first = null)
        {
            Button button = B.Button(name, parent);
            menScript_switchMenu switcher = Switcher(button.gameObject, toEnable, toDisable);
            // The optional first action runs before the switch, so it can set up the target page
            // before it becomes active.
            button.onClick.AddListener(() => { first?.Invoke(); switcher.Switch(); });
            return button;
        }

        /// <summary>An inactive popup with its buttons and a "Close" (ClosePopup).</summary>
        static GameObject Popup(string name, Transform parent, params (string label, UnityAction click)[] buttons)
        {
            // Buttons are added in the order given, with "Close" last. Close's lambda captures
            // this popup, so it always closes its own popup.
            GameObject popup = B.Object(name, parent, false);
            foreach ((string label, UnityAction click) in buttons)
                B.Button(label, popup.transform, click);
            B.Button("Close", popup.transform, () => menu.ClosePopup(popup));
            return popup;
        }

        /// <summary>A unit card button (ms_te_changeUnit: its image, and its label).</summary>
        static ms_te_changeUnit ChangeUnit(string name, Transform parent, UnityAction click)
        {
            // The image is the button object's own Image. The label search passes true, so an
            // inactive Text child is still found.
            Button button = B.Button(name, parent, click);
            ms_te_changeUnit card = button.gameObject.AddComponent<ms_te_changeUnit>();
            card.image = button.GetComponent<Image>();
            card.label = button.GetComponentInChildren<Text>(true);
            return card;
        }

        /// <summary>
        /// Names are 1-based: Images("Material", t, 4) gives Material1 to Material4.
        /// </summary>
        static Image[] Images(string name, Transform parent, int count)
        {
            return Enumerable.Range(1, count).Select(i => B.Image(name + i, parent)).ToArray();
        }

        /// <summary>"Characters" (CharactersScreen): team slots in "Panel_Units", the grid "Grid_Units", totals, dragged unit.</summary>
        static CharactersScreen BuildCharacters()
        {
            GameObject page = Page("Characters");
            CharactersScreen screen = page.AddComponent<CharactersScreen>();
            Transform team = B.Object("Panel_Units", page.transform).transform;
            // Five team slots, "Slot1" to "Slot5", with inventory ids 1 to 5.
            screen.currentUnitsImages = Enumerable.Range(1, 5).Select(i => UnitSlot(B.Object("Slot" + i, team), i)).ToArray();
            screen.UnitsGrid = B.Object("Grid_Units", page.transform);
            // The grid's button prefab uses id 0, which UnitSlot treats as the non-team case.
            screen.UnitButtonPrefab = UnitSlot(B.Prefab("UnitButton"), 0).gameObject;
            Transform totals = B.Object("Attributes", page.transform).transform;
            // Seven totals, each starting at "0". The order of this array is the order of the
            // Attributes entries.
            screen.Attributes = new[] { "HP", "Fire", "Water", "Light", "Darkness", "Earth", "Capacity" }
                .Select(name => new CharactersScreen.AttributeBonus { valueText = B.Text(name, totals, "0") }).ToArray();
            Image dragged = B.Image("DragUnit", page.transform, false);
            dragged.gameObject.AddComponent<CanvasGroup>();
            screen.dragbleUnit = dragged.gameObject;
            screen.scrollBar = B.Add<Scrollbar>("Scrollbar", page.transform);
            return screen;
        }

        /// <summary>A team slot (idForInventory 1..5), or with id 0 the grid's unit button (a prefab).</summary>
        static UnitSelecting UnitSlot(GameObject go, int id)
        {
            // Each slot gets an icon, a button, drag and drop, a drop target, a CanvasGroup and a
            // switcher. Only id > 0 marks it as a team slot.
            UnitSelecting slot = go.AddComponent<UnitSelecting>();
            slot.unitIcon = go.AddComponent<Image>();
            slot.idForInventory = id;
            Button button = go.AddComponent<Button>();
            go.AddComponent<Drag_N_Drop>().isTeamSlot = id > 0;
            go.AddComponent<Dropper>();
            go.AddComponent<CanvasGroup>();
            go.AddComponent<menScript_switchMenu>();
            // A team slot exists once, so its listener can name the slot directly. The prefab
            // instead goes through PrefabClick, which looks up the UnitSelecting on whichever copy
            // was clicked.
            if (id > 0)
                button.onClick.AddListener(slot.SelectUnit);
            else
                PrefabClick.Bind<UnitSelecting>(button, unit => unit.SelectUnit());
            return slot;
        }

        /// <summary>"UnitName" (UnitScreen): the unit's details, back, sell (with its popup), fuse and evolve.</summary>
        static UnitScreen BuildUnitScreen(GameObject characters)
        {
            GameObject page = Page("UnitName");
            Transform t = page.transform;
            UnitScreen screen = page.AddComponent<UnitScreen>();
            page.AddComponent<menScript_switchMenu>();
            // Two next-evolution images, "NextEvolution1" and "NextEvolution2".
            screen.NextEvolutionsImages = Images("NextEvolution", t, 2);
            GameObject skill = B.Object("Skill", t);
            screen.skillUnitIcon = B.Image("skillUnitIcon", skill.transform);
            screen.skillUnit_Name = B.Text("skillUnit_Name", skill.transform);
            screen.skillUnit_info = B.Text("skillUnit_info", skill.transform);
            // The skill group is the only entry in skillUIObjects, so toggling that array shows or
            // hides the icon, name and info together.
            screen.skillUIObjects = new[] { skill };
            B.Fill(screen);
            // Back turns the unit page off and the characters page on.
            screen.backButton = Switch("Back", t, characters, page).gameObject;
            screen.m_sell = B.Button("Sell", t, screen.SellUnit);
            screen.m_fuseButton = B.Button("Fuse", t, screen.FuseUnit);
            screen.m_evolveButton = B.Button("Evolve", t, screen.EvolveUnit);

            // Yes sells through the popup and No only closes it. "DontAskAgain" calls HideForever
            // and its object is kept as promptHide.
            SellMonsterPopup sell = B.Fill(B.Add<SellMonsterPopup>("SellMonsterPopup", t, false));
            B.Button("Yes", sell.transform, sell.SellUnit);
            sell.buttonNo = B.Button("No", sell.transform, () => menu.ClosePopup(sell.gameObject)).gameObject;
            sell.promptHide = B.Button("DontAskAgain", sell.transform, sell.HideForever).gameObject;
            screen.sellMonsterPopup = sell;
            return screen;
        }

        /// <summary>"FuseScreen" (menScript_FuseUnits): base and four ingredient slots, fuse, its animation and popups.</summary>
        static menScript_FuseUnits BuildFuse(GameObject characters, GameObject unitPage)
        {
            GameObject page = Page("FuseScreen");
            Transform t = page.transform;
            menScript_FuseUnits fuse = page.AddComponent<menScript_FuseUnits>();
            // Slot 0 is the base and calls OnBaseSelect, while slots 1 to 4 call
            // OnIngredientSelect(i). Each Select call has its own i, so every lambda keeps its own
            // index.
            fuse.unit_Ingredients = Enumerable.Range(0, 5).Select(i =>
            {
                ms_te_changeUnit slot = i == 0 ? ChangeUnit("Base", t, fuse.OnBaseSelect) : ChangeUnit("Ingredient" + i, t, () => fuse.OnIngredientSelect(i));
                // Each slot also gets a switcher from fuse to characters, but the slot's click
                // calls only the fuse method; this switcher's Switch is not wired here.
                Switcher(slot.gameObject, characters, page);
                return slot;
            }).ToArray();
            Button fuseButton = B.Button("Fuse", t, fuse.DoFusion);
            fuse.UII_FuseButton = fuseButton.GetComponent<Image>();
            fuse.UIPop_LevelUp = B.Image("LevelUpPopup", t, false);
            ms_vu_PopUp maxed = B.Add<ms_vu_PopUp>("LevelUpMaxPopup", t, false);
            maxed.UNITmanager = units;
            maxed.Portrait = B.Image("Portrait", maxed.transform);
            maxed.Name = B.Text("Name", maxed.transform);
            B.Button("Close", maxed.transform, () => menu.ClosePopup(maxed.gameObject));
            fuse.UIPop_LevelUpMax = maxed;
            B.Fill(fuse);
            // BackScreen runs first, then the fuse page switches back to the unit page.
            Switch("Back", t, unitPage, page, fuse.BackScreen);

            animScript_Fuse anim = B.Add<animScript_Fuse>("FuseAnimation", t);
            anim.fuseAnimator = anim.gameObject.AddComponent<Animator>();
            // The fuse button is the only object the animation hides.
            anim.objectsToHide = new[] { fuseButton.gameObject };
            // Skip(1) drops the base, so MatMovemer holds four linear 0.5-second MoveTo
            // components, one per ingredient slot, all starting disabled.
            anim.MatMovemer = fuse.unit_Ingredients.Skip(1).Select(slot =>
            {
                MoveTo move = slot.gameObject.AddComponent<MoveTo>(); // towards the base, at the origin
                move.Curve = AnimationCurve.Linear(0, 0, 1, 1);
                move.Duration = 0.5f;
                move.enabled = false;
                return move;
            }).ToArray();
            return fuse;
        }

        /// <summary>"EvolveScreen" (menScript_EvolveUnits): base, materials, evolve and its animation.</summary>
        static menScript_EvolveUnits BuildEvolve(GameObject characters)
        {
            GameObject page = Page("EvolveScreen");
            Transform t = page.transform;
            menScript_EvolveUnits evolve = B.Fill(page.AddComponent<menScript_EvolveUnits>());
            // Four material images, "Material1" to "Material4".
            evolve.UII_Materials = Images("Material", t, 4);
            Button evolveButton = B.Button("Evolve", t, evolve.DoEvolve);
            Switch("Back", t, characters, page);

            animScript_Evolve anim = B.Add<animScript_Evolve>("EvolveAnimation", t);
            anim.Avatar = B.Image("Avatar", anim.transform);
            // The animation's avatar starts hidden, and the evolve button is the only object it
            // hides.
            anim.Avatar.enabled = false;
            anim.evolveEffect = anim.gameObject.AddComponent<Animator>();
            anim.objectsToHide = new[] { evolveButton.gameObject };
            return evolve;
        }

        /// <summary>The units list page: menScript_ViewUnits on its child, unit button prefabs, the unit and profile popups.</summary>
        static menScript_ViewUnits BuildUnitsList(menScript_FuseUnits fuse, menScript_EvolveUnits evolve, GameObject managePage)
        {
            GameObject page = Page("ViewUnits");
            Transform t = page.transform;
            menScript_ViewUnits view = B.Add<menScript_ViewUnits>("UnitsList", t);
            // The list lays out unit buttons four to a row.
            view.Columns = 4;
            view.UNITmanager = units;
            view.FuseUnits = fuse;
            view.EvolveUnits = evolve;
            view.scrollRect = B.Add<ScrollRect>("ScrollView", t);
            // The content is the RectTransform of "Content". GetComponent returns null if that
            // object has none.
            view.scrollRect.content = B.Object("Content", view.scrollRect.transform).GetComponent<RectTransform>();
            view.uiObj_scrollViewContent = view.scrollRect.content;
            // Two button prefabs share one builder and differ only in their click: one selects a
            // unit, the other removes it from the team.
            view.uiObj_unitHolder = UnitHolder("UnitHolder", unit => unit.SelectUnit());
            view.uiObj_RemoveTeamUnit = UnitHolder("RemoveTeamUnit", unit => unit.RemoveTeamUnit());
            view.UIL_Title = B.Text("Title", t);
            view.UIL_InventoryCapacity = B.Text("InventoryCapacity", t);
            Switch("Back", t, managePage, page);

            // The chained assignment stores the profile popup on view and keeps it locally for the
            // wiring below.
            ms_vu_PopUp profile = view.PopUp_Profile = UnitPopup("PopUp_Profile", t);
            ms_UnitProfileController card = B.Fill(profile.gameObject.AddComponent<ms_UnitProfileController>());
            card.PopUpInfo = profile;
            card.stage = Images("Stage", profile.transform, 5);
            // One card background per gemType value, so the count follows the enum.
            card.cardBackgrounds = B.Sprites("card_bg_", Enum.GetValues(typeof(gemType)).Length);
            B.Button("Close", profile.transform, card.ClosePopup);
            B.Button("ShareFacebook", profile.transform, () => menu.ShareViaFB(profile));

            // The unit popup links to the profile popup. Its buttons open the profile, quick-open
            // fuse for this popup, or set the evolve base and then switch from the list to the
            // evolve page.
            ms_vu_PopUp popup = view.PopUp_Unit = UnitPopup("PopUp_Unit", t);
            popup.PopUp_Profile = profile;
            B.Button("Profile", popup.transform, popup.ViewUnit_Profile);
            popup.bttn_FuseUnit = B.Button("Fuse", popup.transform, () => fuse.QuickOpen(popup)).gameObject;
            popup.bttn_EvolveUnit = Switch("Evolve", popup.transform, evolve.gameObject, page, () => evolve.SetBase(popup.Unit)).gameObject;
            B.Button("Close", popup.transform, () => menu.ClosePopup(popup.gameObject));
            return view;
        }

        static ms_vu_PopUp UnitPopup(string name, Transform parent)
        {
            // UNITmanager is assigned after the Fill call, so the unit manager passed to Build
            // always ends up in this field.
            ms_vu_PopUp popup = B.Fill(B.Add<ms_vu_PopUp>(name, parent, false));
            popup.UNITmanager = units;
            return popup;
        }

        /// <summary>A unit button prefab of the units list (ms_vu_unitButton with its level and in-use/maxed marks).</summary>
        static GameObject UnitHolder(string name, Action<ms_vu_unitButton> click)
        {
            // The prefab has an image, a button, a level label and two extra children, "InUse" and
            // "Maxed". PrefabClick runs the click on the ms_vu_unitButton of whichever copy was
            // clicked.
            GameObject prefab = B.Prefab(name);
            ms_vu_unitButton holder = prefab.AddComponent<ms_vu_unitButton>();
            holder.image = prefab.AddComponent<Image>();
            holder.button = prefab.AddComponent<Button>();
            holder.uiLabel_level = B.Text("Level", prefab.transform);
            holder.UIOBJ_inUse = B.Object("InUse", prefab.transform, false);
            holder.UIOBJ_Maxed = B.Object("Maxed", prefab.transform, false);
            PrefabClick.Bind(holder.button, click);
            return prefab;
        }

        /// <summary>"TeamEdit" (menScript_TeamEdit): leader, avatars, the five members (RequestChange) and the team's stats.</summary>
        static menScript_TeamEdit BuildTeamEdit(menScript_ViewUnits view)
        {
            GameObject page = Page("TeamEdit");
            menScript_TeamEdit team = B.Fill(page.AddComponent<menScript_TeamEdit>());
            team.UNITmanager = units;
            team.uiObj_ViewUnits = view;
            // The avatars are named 1-based ("Avatar1" to "Avatar5"), while the roster passes
            // 0-based indices 0 to 4 to RequestChange.
            team.teamAvatars = Images("Avatar", page.transform, 5);
            team.teamRoster = Enumerable.Range(0, 5).Select(i => ChangeUnit("Member" + i, page.transform, () => team.RequestChange(i))).ToArray();
            // Links the list back to team edit, so each holds a reference to the other.
            view.TeamEdit = team;
            return team;
        }

        /// <summary>"Manage" (menScript_Manage): view and sell open the units list; team opens team edit.</summary>
        static void BuildManage(GameObject page, menScript_ViewUnits view, GameObject teamPage)
        {
            // View and Sell each call their menScript_Manage method first, then open the list with
            // the Manage page and the matching inventory mode.
            menScript_Manage manage = page.AddComponent<menScript_Manage>();
            manage.ViewUnits = view;
            B.Button("View", page.transform, () => { manage.inventory_View(); view.Enable_ViewMode(page, inventoryMode.Viewing); });
            B.Button("Sell", page.transform, () => { manage.inventory_Sell(); view.Enable_ViewMode(page, inventoryMode.Selling); });
            Switch("Team", page.transform, teamPage, page);
        }

        /// <summary>"Summon" (menScript_SummonUnit): one msSummoningChoice per unit class, its animation, back to the map.</summary>
        static GameObject BuildSummon()
        {
            GameObject page = Page("Summon");
            menScript_SummonUnit summon = page.AddComponent<menScript_SummonUnit>();
            // Option i costs costs[i]: option 0 costs 1 and option 5 costs 50.
            int[] costs = { 1, 3, 5, 10, 20, 50 };
            for (int i = 0; i < costs.Length; i++)
            {
                Button button = B.Button("Option" + i, page.transform);
                msSummoningChoice choice = button.gameObject.AddComponent<msSummoningChoice>();
                choice.Option = i;
                choice.Cost = costs[i];
                // Value is the name of Class value i. Enum.ToString returns the number as text
                // when i is not a defined Class value.
                choice.Value = ((Class)i).ToString();
                choice.text = button.GetComponentInChildren<Text>(true);
                // choice is declared inside the loop, so each listener passes its own option.
                button.onClick.AddListener(() => summon.DoSummoning(choice));
            }
            animScript_Summoning anim = B.Add<animScript_Summoning>("SummonAnimation", page.transform, false);
            anim.anmObj_card = B.Object("Card", anim.transform, false);
            anim.anmVfx_summon = B.Object("SummonVfx", anim.transform, false);
            summon.anmObjSummoning = anim.gameObject;
            // The target is looked up by page name when this line runs, giving null if "WorldMap"
            // is not registered yet.
            Switch("Back", page.transform, PageObject("WorldMap"), page);
            return page;
        }

        /// <summary>"IncreaseInventory": expand, and back to the summon page it is reached from.</summary>
        static void BuildIncreaseInventory(GameObject summonPage)
        {
            GameObject page = Page("IncreaseInventory");
            IncreaseInventoryScreen increase = page.AddComponent<IncreaseInventoryScreen>();
            increase.currentCapacity = B.Text("CurrentCapacity", page.transform);
            // The switcher sits on the page itself, and the Back button calls it to return to the
            // summon page.
            menScript_switchMenu back = Switcher(page, summonPage, page);
            B.Button("Expand", page.transform, increase.Expand);
            B.Button("Back", page.transform, back.Switch);
        }

        /// <summary>"BuyGems" (IAPmanager): a button per product of the store, and close.</summary>
        static GameObject BuildBuyGems()
        {
            GameObject page = Page("BuyGems");
            IAPmanager store = page.AddComponent<IAPmanager>();
            store.m_screenBlock = B.Object("ScreenBlock", page.transform, false);
            // Ten products, five gem packs and five coin packs. Each one's ID is a fixed prefix
            // followed by the product name, and a click calls Purchase.
            foreach (string product in new[] { "5gems", "11gems", "25gems", "65gems", "150gems", "5000coins", "11000coins", "25000coins", "65000coins", "150000coins" })
            {
                Button button = B.Button(product, page.transform);
                IAPbutton item = button.gameObject.AddComponent<IAPbutton>();
                item.itemID_Standalone = "com.monstersarena.mac." + product;
                button.onClick.AddListener(item.Purchase);
            }
            // close is declared before the statement that assigns it so the lambda can name it; by
            // the time of any click it holds the switcher.
            menScript_switchMenu close = null;
            close = B.Button("Close", page.transform, () => { menu.ClosePopup(page); menu.OnCloseBuyGems(close); }).gameObject.AddComponent<menScript_switchMenu>();
            pages.menuPage_ShopDiamonds = page;
            return page;
        }

        /// <summary>"Shop" (menScript_Shop): stamina refill and unit capacity popups, and the diamonds store.</summary>
        static void BuildShop(GameObject buyGems)
        {
            GameObject page = Page("Shop");
            Transform t = page.transform;
            menScript_Shop shop = page.AddComponent<menScript_Shop>();
            // Looked up by name when this runs, giving null if no such page is registered.
            shop.nomoregems = PageObject("NomoregemsPopup");
            // "refill stamina?": Refill answers yes (as the confirm popup's Yes), close answers no; each closes the popup
            shop.uiPopup_Stamina = Popup("StaminaRefillPopup", t, ("Refill", () => { menu.CloseConfirm(1); shop.BuyStamina(); menu.ClosePopup(shop.uiPopup_Stamina); }));
            // Popup names its close button "Close", so Find reaches it here. A click then runs
            // ClosePopup first, then CloseConfirm(0), in the order the listeners were added.
            shop.uiPopup_Stamina.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() => menu.CloseConfirm(0));
            shop.popupRestoreStamina = Popup("StaminaRestoredPopup", t);
            // Declared null first so the Buy lambda can refer to the popup created in the same
            // statement.
            GameObject capacity = null;
            capacity = Popup("UnitCapacityPopup", t, ("Buy", () => { shop.BuyUnitCapacity(); menu.ClosePopup(capacity); }));
            // These buttons only activate their popups; closing goes through the popups' own
            // buttons.
            B.Button("StaminaRefill", t, () => shop.uiPopup_Stamina.SetActive(true));
            B.Button("UnitCapacity", t, () => capacity.SetActive(true));
            // Switches from the shop to the diamonds store built in BuildBuyGems.
            Switch("Diamonds", t, buyGems, page);
        }

        /// <summary>The master panel (ms_master_panel, opened by a home button) and "ChangeMaster" (ChangeMasterScreen).</summary>
        static void BuildMasters()
        {
            GameObject panelPage = Page("MasterPanel");
            ms_master_panel panel = B.Fill(panelPage.AddComponent<ms_master_panel>());
            // the change begins at the panel: MasterUIShop.UseMaster switches back to it (the page's previousLocalPage)
            panel.ChangeMasterGO = B.Button("ChangeMaster", panelPage.transform, () =>
            {
                panelPage.SetActive(false);
                pages.ChangePageTo("ChangeMaster");
                pages.currentPage.previousLocalPage = panelPage;
            }).gameObject;
            B.Button("Close", panelPage.transform, () => menu.ClosePopup(panelPage));
            // The button goes on the home screen when one is set, and on the canvas otherwise.
            Button open = B.Button("OpenMaster", pages.HomeScreen_Main != null ? pages.HomeScreen_Main.transform : canvas);
            open.gameObject.AddComponent<menScript_switchMenu>();
            OpenMasterScreen opener = open.gameObject.AddComponent<OpenMasterScreen>();
            opener.screen = panelPage;
            open.onClick.AddListener(opener.OpenScreen);

            GameObject page = Page("ChangeMaster");
            ChangeMasterScreen change = page.AddComponent<ChangeMasterScreen>();
            change.m_MasterPanel = panel;
            change.m_typeScreen = B.Object("MasterTypes", page.transform);
            change.m_masterScreen = B.Object("Masters", page.transform, false);
            change.mastersPanel = B.Object("MastersPanel", change.m_masterScreen.transform).transform;
            // With list = true, the masters list and Back are shown and the type buttons hidden;
            // false reverses all three. m_Back is assigned below but before any click can call
            // this.
            void ShowList(bool list)
            {
                change.m_typeScreen.SetActive(!list);
                change.m_masterScreen.SetActive(list);
                change.m_Back.SetActive(list);
            }
            change.m_Back = B.Button("Back", page.transform, () => { change.CleanMasters(); ShowList(false); }, false).gameObject;
            // One button per MasterType name, passing its lower-cased name to ShowMasters after
            // showing the list.
            foreach (string type in Enum.GetNames(typeof(Enums.MasterType)))
                B.Button(type, change.m_typeScreen.transform, () => { ShowList(true); change.ShowMasters(type.ToLower()); });
            // Close returns to "menu_main" and then calls ShowMenus(false).
            B.Button("Close", page.transform, () => { pages.ChangePageTo("menu_main"); pages.ShowMenus(false); });

            GameObject prefab = B.Prefab("MasterUI");
            MasterUIShop master = B.Fill(prefab.AddComponent<MasterUIShop>());
            prefab.AddComponent<menScript_switchMenu>();
            // Both value displays start hidden on the prefab and are read right after the Fill
            // call above.
            master.DiamondValues.gameObject.SetActive(false);
            master.CoinsValues.gameObject.SetActive(false);
            // Adds a button to the master prefab whose click is bound through PrefabClick to the
            // MasterUIShop of the clicked copy.
            GameObject MasterButton(string name, Action<MasterUIShop> click, bool active = true)
            {
                Button button = B.Button(name, prefab.transform, null, active);
                PrefabClick.Bind(button, click);
                return button.gameObject;
            }
            // after Use, the home screen and its menus are back as after the page's own Close
            master.ButtonUse = MasterButton("Use", shop => { shop.UseMaster(); pages.ChangePageTo("menu_main"); pages.ShowMenus(false); }, false);
            master.ButtonBuy = MasterButton("Buy", shop => shop.BuyMaster());
            MasterButton("Info", shop => shop.ShowMasterInfo());
            change.masterUIPrefab = prefab;
        }

        /// <summary>"Settings" (ms_Settings): volume sliders and notification toggles.</summary>
        static void BuildSettings()
        {
            GameObject page = Page("Settings");
            ms_Settings settings = page.AddComponent<ms_Settings>();
            void Volume(string name, Action<Slider> changed)
            {
                Slider slider = B.Add<Slider>(name, page.transform);
                // The value is set before the listener is added, so the initial 1 triggers no
                // handler. The handler receives the slider itself, not the new value.
                slider.value = 1f;
                slider.onValueChanged.AddListener(value => changed(slider));
            }
            void Notification(string name, Action<Toggle> changed)
            {
                Toggle toggle = B.Add<Toggle>(name, page.transform);
                // As with the sliders, the toggle starts on before its listener exists, and the
                // handler receives the toggle itself.
                toggle.isOn = true;
                toggle.onValueChanged.AddListener(on => changed(toggle));
            }
            Volume("MusicVolume", settings.UpdateVolume_Music);
            Volume("SoundVolume", settings.UpdateVolume_Sound);
            Notification("SkillNotifications", settings.Toggle_notif_skill);
            Notification("GeneralNotifications", settings.Toggle_notif_general);
        }

        /// <summary>"DailyRewards": five days, claim, close; the page controller shows it when its day has come (DailyRewards.init).</summary>
        static void BuildDailyRewards()
        {
            GameObject page = Page("DailyRewards");
            Transform t = page.transform;
            DailyRewards daily = page.AddComponent<DailyRewards>();
            daily.RewardNotice = B.Text("RewardNotice", t);
            daily.ClaimButton = B.Button("Claim", t, daily.ClaimReward).gameObject;
            // Five days, "Day1" to "Day5". Each gets coin and diamond texts, a "Day" image and a
            // hidden "Today" image, a hidden tick and a stamina object.
            daily.rewardDays = Enumerable.Range(1, 5).Select(i =>
            {
                rewardDay day = B.Add<rewardDay>("Day" + i, t);
                day.slotText = new[] { B.Text("Coins", day.transform), B.Text("Diamonds", day.transform) };
                day.days = new[] { B.Image("Day", day.transform), B.Image("Today", day.transform) };
                day.days[1].enabled = false;
                day.tick = B.Image("Tick", day.transform);
                day.tick.enabled = false;
                day.stamina = B.Object("Stamina", day.transform, false);
                return day;
            }).ToArray();
            B.Button("Close", t, () => menu.ClosePopup(page));
            // The controller keeps this script for the daily-reward logic.
            pages.menuPage_DailyRewards = daily;
        }

        /// <summary>The register form (ms_Register) on the page "NewUser": the button shows once the name is long enough.</summary>
        static void BuildRegister()
        {
            // An already registered "NewUser" page is reused. Otherwise one is created and
            // registered, but it is not added to the pages Build returns.
            GameObject page = PageObject("NewUser");
            if (page == null)
            {
                page = B.Object("NewUser", canvas, false);
                pages.UIPages.Add(new ms_PageController.UIPage { pageObject = page });
            }
            ms_Register register = page.AddComponent<ms_Register>();
            register.loginStr = B.Text("LoginName", page.transform);
            // The Register button leads to "menu_main".
            register.UIB_Register = B.Button("Register", page.transform, () => pages.ChangePageTo("menu_main"), false).gameObject;
        }
    }

    /// <summary>
    /// The click a prefab's button had in the inspector. Copies share their prefab's listeners in the stand-in, so
    /// each live copy binds its own call when it wakes, to the script of type T on the copy (or above it).
    /// </summary>
    public class PrefabClick : MonoBehaviour
    {
        /// <summary>
        /// One list shared by every PrefabClick, indexed by each button's call. Entries are only
        /// ever appended, so an index stays valid for the life of the program.
        /// </summary>
        static readonly List<Action<GameObject>> calls = new List<Action<GameObject>>();

        /// <summary>
        /// A public int on a MonoBehaviour is serialized, so Unity copies it when a prefab is
        /// instantiated and every copy carries the prefab's index.
        /// </summary>
        public int call;

        public static void Bind<T>(Button button, Action<T> click) where T : Component
        {
            // Count is read before Add, so it equals the new entry's position: with three entries,
            // call = 3 and the new lambda becomes calls[3].
            button.gameObject.AddComponent<PrefabClick>().call = calls.Count;
            // GetComponentInParent checks the object itself first, then its ancestors, and yields
            // null if none has a T.
            calls.Add(go => click(go.GetComponentInParent<T>()));
        }

        void Awake()
        {
            GameObject go = gameObject;
            // Runs once per instance when it wakes. go is the instance's own object, so the shared
            // call acts on this copy.
            GetComponent<Button>().onClick.AddListener(() => calls[call](go));
        }
    }
}
