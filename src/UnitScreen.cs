/*
 * Shows the detail page of one inventory unit and hands that unit to the fuse, evolve or sell
 * flows. The unit comes from SetUnit before the screen is enabled or, failing that, from the
 * inventory entry whose inventoryID equals the static UNIT_ID. OnEnable starts a coroutine that
 * waits for asset bundles with the unit's type, portrait and avatar names, then fills the texts,
 * experience bar, skill block and up to two evolution steps. OnDisable clears the unit, UNIT_ID
 * and the SetUnit flag, so each opening must supply the unit again.
 */
using System.Collections;
using Packages.Menu_Scripts.Godmode;
using UnityEngine;
using UnityEngine.UI;

public class UnitScreen : MonoBehaviour
{
    #region Parameters and Monobehaviour Callbacks
    /// <summary>
    /// Flag for lock the interactive of buttons
    /// </summary>
    public static bool IS_LOCK_INTERACTIVE;

    /// <summary>
    /// Inventory ID used to find the unit when SetUnit was not called before enabling; OnDisable
    /// resets it to 0.
    /// </summary>
    public static int UNIT_ID;

    public static int positionId;

    public static UnitScreen Instance
    {
        get;
        set;
    }

    /// <summary>
    /// Property key passed to the sell popup, so the popup's hide-forever choice applies to every
    /// unit sold from this screen.
    /// </summary>
    public static string SellPopUpID = "SellPopUp";

    public Image Portrait;
    public Image TypeImage;
    public Image TypeBackgrounds;
    public Text UnitTypeText;
    public Text UnitNameText;
    public Text ClassText;
    public Text AttBonusText;
    public Text HPText;
    public Text UnitLevel;
    public Image[] NextEvolutionsImages;
    public Image skillUnitIcon;
    public Text skillUnit_Name;
    public Text skillUnit_info;
    public Text HPinfo;

    public Image HealthBar;

    public GameObject backButton;

    public SellMonsterPopup sellMonsterPopup;

    public GameObject[] skillUIObjects;

    [Header("Sell/Evolve/Fuse")]
    public Button m_sell;
    public Button m_fuseButton;
    public Button m_evolveButton;

    private monsterUnit Unit;

    /// <summary>
    /// True only between SetUnit and the next OnEnableAsync, which consumes it; it makes the
    /// coroutine keep the unit from SetUnit instead of searching by UNIT_ID.
    /// </summary>
    private bool isUnitSet;

    private void Awake()
    {
        Instance = this;
        Unit = null;
        Portrait.preserveAspect = true;
    }

    private void OnEnable()
    {
        // Each enable restarts the fill-in coroutine so the page reflects the current unit.
        StopCoroutine(OnEnableAsync());
        StartCoroutine(OnEnableAsync());
    }

    private void OnDisable()
    {
        Unit = null;
        UNIT_ID = 0;
        isUnitSet = false;
    }

    private IEnumerator OnEnableAsync()
    {
        if (!isUnitSet)
        {
            Unit = null;
        }
        isUnitSet = false;


        // Evolution images and skill objects start hidden and are shown again below only when
        // there is data for them.
        NextEvolutionsImages[0].gameObject.SetActive(false);
        NextEvolutionsImages[1].gameObject.SetActive(false);
        
        foreach (var skillUIObject in skillUIObjects)
            skillUIObject.SetActive(false);

        if (Unit == null)
            foreach (monsterUnit unit in UnitManager.inventoryUnits)
                if (unit.inventoryID == UNIT_ID)
                {
                    Unit = unit;
                    break;
                }

        // The coroutine yields every frame until LoadAssetBundles stops searching, so the icons
        // read below come from the checked bundles.
        string[] listOfNames = new string[] { Unit.Type.ToString(), Unit.portrait_name, Unit.avatar_name };
        LoadAssetBundles.Instance.CheckAssets(listOfNames);
        while (LoadAssetBundles.Instance.isSearchingSprites)
        {
            yield return null;
        }

        Portrait.sprite = null;
        Portrait.sprite = Unit.GetGameIcon();
        UnitTypeText.text = Unit.Type.ToString();
       
        // Below max level the bar shows experience over the amount needed for the next level. At
        // max level the bar is full and the text repeats the experience, for example 350/350.
        if (Unit.Level < Unit.MaxLevel)
        {
            //Experience bar & descr
            HealthBar.fillAmount = Unit.Experience / Unit.ExpForTheNextLevel();
            HPinfo.text = Unit.Experience + "/" + Unit.ExpForTheNextLevel();
        }
        else
        {
            HealthBar.fillAmount = 1; //Если залили опыт на 100% - полоса полная
            HPinfo.text = Unit.Experience + "/" + Unit.Experience;
        }
        //~Experience bar & descr

        UnitNameText.text = Unit.Name;
        ClassText.text = Unit.Class.ToString();
        AttBonusText.text = Unit.atk_points.ToString();
        HPText.text = Unit.hit_points.ToString();
        // A unit at level 10 with MaxLevel 10 shows 'MAX LVL 10', and a unit at level 7 shows 'LVL
        // 7'.
        UnitLevel.text = (Unit.Level >= Unit.MaxLevel ? "MAX " : string.Empty) + "LVL " + Unit.Level.ToString();


        TypeBackgrounds.sprite =
          Resources.Load<Sprite>("ProfileBackgrounds/profile_bg_" + Unit.Type.ToString());
        TypeImage.sprite = LoadAssetBundles.Instance.GetIconFromBundles(Unit.Type.ToString());


        // The skill block is shown only when the unit has a skill and that skill has an icon.
        if (Unit.Skill != null) //Если есть скилл - открывается вся инфа
        {
            foreach (var skillUIObject in skillUIObjects)
                skillUIObject.SetActive(true);

            skillUnitIcon.sprite = Unit.Skill.skill_icon;
            skillUnit_Name.text = Unit.Skill.skill_name;
            skillUnit_info.text = Unit.Skill.skill_description;

            if (skillUnitIcon.sprite == null) //Если у скилла нет иконки - скрываем
            {
                foreach (var skillUIObject in skillUIObjects)
                    skillUIObject.SetActive(false);
            }
        }

        // Follows evolveID up to two steps. The first image shows the unit this one evolves into,
        // the second shows what that unit evolves into, and a missing step hides its image.
        NextEvolutionsImages[0].gameObject.SetActive(true);
        monsterUnit evolveUnit =
            UnitManager.Instance.AllUnits.Find(unit => unit.unitID == Unit.evolveID);
        if (evolveUnit != null)
            NextEvolutionsImages[0].sprite = evolveUnit.GetMenuIcon();
        else
            NextEvolutionsImages[0].gameObject.SetActive(false);

        if (evolveUnit != null)
        {
            NextEvolutionsImages[1].gameObject.SetActive(true);
            monsterUnit evolveUnit2 =
                UnitManager.Instance.AllUnits.Find(unit => unit.unitID == evolveUnit.evolveID);
            if (evolveUnit2 != null)
                NextEvolutionsImages[1].sprite = evolveUnit2.GetMenuIcon();
            else
                NextEvolutionsImages[1].gameObject.SetActive(false);
        }

        // Button states are set only after the tutorial is completed. Fusing needs a unit below
        // max level, evolving needs a visible evolution step, and selling needs more than one unit
        // in inventory.
        if (ConversationManager.TutorialCompleted)
        {
            m_fuseButton.interactable = Unit.Level < Unit.MaxLevel;
            m_evolveButton.interactable = NextEvolutionsImages[0].gameObject.activeSelf ||
                                              NextEvolutionsImages[1].gameObject.activeSelf;
            m_sell.interactable = UnitManager.inventoryUnits.Count > 1;
        }
    }

    //Fuse unit
    public void FuseUnit()
    {
        if (IS_LOCK_INTERACTIVE)
        {
            return;
        }

        // Clears the pending fuse target, adds this unit as the fuse ingredient and sets the
        // tutorial flags, then switches from this page to FuseScreen through the attached
        // menScript_switchMenu.
        GlobalVals.unitID_toFuse = 0;

        ms_PageController.self.fuseUnits.AddIngredient(Unit);
        ConversationManager.SelectedBase = true;
        ConversationManager.SelectingIngredient = true;

        menScript_switchMenu buttonAction = GetComponent<menScript_switchMenu>();
        buttonAction.menuToDisable = gameObject;
        buttonAction.menuToEnable =
            ms_PageController.self.UIPages.Find(x =>
                x.pageName == "FuseScreen").pageObject;
        buttonAction.Switch();
    }
    //~Fuse unit

    //Evolve unit
    public void EvolveUnit()
    {
        if (IS_LOCK_INTERACTIVE)
        {
            return;
        }

        // Sets this unit as the evolve base before switching to EvolveScreen, so that screen opens
        // with this unit.
        ms_PageController.self.evolveUnits.SetBase(Unit);

        menScript_switchMenu buttonAction = GetComponent<menScript_switchMenu>();
        buttonAction.menuToDisable = gameObject;
        buttonAction.menuToEnable =
            ms_PageController.self.UIPages.Find(x =>
                x.pageName == "EvolveScreen").pageObject;
        buttonAction.Switch();
    }
    //~Evolve unit

    //Sell unit
    public void SellUnit()
    {
        if (IS_LOCK_INTERACTIVE)
        {
            return;
        }

        // Passes true for both canShowAgain and isQuestion, so if the player chose to hide this
        // popup earlier, the unit is sold at once without asking.
        sellMonsterPopup.Show(SellPopUpID, Unit.Cost.ToString(), Unit.Name, Unit.GetMenuIcon(), true, true, Unit);
    }
    //~Sell unit

    public void SetUnit(monsterUnit unit)
    {
        // Call this before enabling the screen; otherwise OnEnableAsync looks the unit up by
        // UNIT_ID.
        Unit = unit;
        isUnitSet = true;
    }

    /// <summary>
    /// Lock the interactive of buttons while scene spines is playing
    /// </summary>
    public void LockInteractive()
    {
        IS_LOCK_INTERACTIVE = true;
    }
    #endregion
}
