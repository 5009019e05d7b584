/*
 * Drives the two-step registration choice of a starting master: the player first picks one of five
 * elemental types, then a male or female character of that type. Awake wires the buttons and
 * subscribes SetFreeMasters to MastersManager's loading event, which builds a type-by-sex lookup
 * of free masters. The character step reads that lookup, so the masters must be loaded before a
 * type is chosen. _currentSelectScreen and currentMasterType are the state shared by the button
 * handlers and StartDrawScreen. Choosing a sex stores the master in MastersManager, closes the
 * panels and makes a matching unit the primary hero.
 */
using System;
using System.Collections.Generic;
using Packages.GameSourceCode.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SelectMasterScreen : MonoBehaviour
{
    
    /// <summary>
    /// Decides which of the two panels StartDrawScreen shows; each handler sets it before
    /// redrawing.
    /// </summary>
    private Enums.SelectMasterScreenType _currentSelectScreen;
    /// <summary>
    /// Type picked on the first step; it keys both the master lookup and the DefaultImages sprite
    /// path.
    /// </summary>
    private Enums.MasterType currentMasterType;
    
    public Button fireTypeButton;
    public Button waterTypeButton;
    public Button earthTypeButton;
    public Button darknessTypeButton;
    public Button lightTypeButton;

    public Button charaterMaleButton;
    public Button charaterFemaleButton;

    public Image characterMaleLogo;
    public Image characterFemaleLogo;

    public Image characterTypeImageMale;
    public Image characterTypeImageFemale;
    
    public GameObject selectTypePanel;
    public GameObject selectCharacterPanel;
    
    public DatabaseManager databaseManager;
    public static SelectMasterScreen Instance { get; private set; }

    /// <summary>
    /// Built by SetFreeMasters with all five types and both sexes; each value is whatever List.Find
    /// returned, which is the default value when no free master of that type and sex exists.
    /// </summary>
    private Dictionary<Enums.MasterType, Dictionary<Enums.MasterSex, Master>> _freeRegistrationMasters { get; set; } 
    
    /// <summary>
    /// Instance is set here so other scripts can reach this screen. Each button lambda passes a
    /// fixed enum, so one handler serves all five type buttons and another serves both sex buttons.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        
        fireTypeButton.onClick.AddListener(() => { ChooseMasterType(Enums.MasterType.FIRE); });
        waterTypeButton.onClick.AddListener(() => { ChooseMasterType(Enums.MasterType.WATER); });
        earthTypeButton.onClick.AddListener(() => { ChooseMasterType(Enums.MasterType.EARTH); });
        darknessTypeButton.onClick.AddListener(() => { ChooseMasterType(Enums.MasterType.DARKNESS); });
        lightTypeButton.onClick.AddListener(() => { ChooseMasterType(Enums.MasterType.LIGHT); });
        
        charaterMaleButton.onClick.AddListener(() => { ChooseMasterSex(Enums.MasterSex.MALE); });
        charaterFemaleButton.onClick.AddListener(() => { ChooseMasterSex(Enums.MasterSex.FEMALE); });
        
        MastersManager.LoadingMastersComplete += SetFreeMasters;
    }

    /// <summary>
    /// Always restarts at the type step, whatever step was shown last.
    /// </summary>
    public void Draw()
    {
        _currentSelectScreen = Enums.SelectMasterScreenType.SELECT_TYPE;
        
        StartDrawScreen();
    }

    /// <summary>
    /// Runs when MastersManager signals that loading is done and searches the free list once per
    /// type and sex. The handler unsubscribes itself at the end, so later load events do not
    /// rebuild the lookup.
    /// </summary>
    private void SetFreeMasters()
    {
        _freeRegistrationMasters = new Dictionary<Enums.MasterType, Dictionary<Enums.MasterSex, Master>>();
        
        var listOfFreeMasters = MastersManager.Instance.GetFreeMasters();
        
        _freeRegistrationMasters.Add(Enums.MasterType.WATER, new Dictionary<Enums.MasterSex, Master>
        {
            {Enums.MasterSex.FEMALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.FEMALE && master.masterType ==  Enums.MasterType.WATER) },
            {Enums.MasterSex.MALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.MALE && master.masterType ==  Enums.MasterType.WATER) },
        });  

        _freeRegistrationMasters.Add(Enums.MasterType.EARTH, new Dictionary<Enums.MasterSex, Master>
        {
            {Enums.MasterSex.FEMALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.FEMALE && master.masterType ==  Enums.MasterType.EARTH) },
            {Enums.MasterSex.MALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.MALE && master.masterType ==  Enums.MasterType.EARTH) },
        });

        _freeRegistrationMasters.Add(Enums.MasterType.DARKNESS, new Dictionary<Enums.MasterSex, Master>
        {
            {Enums.MasterSex.FEMALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.FEMALE && master.masterType ==  Enums.MasterType.DARKNESS) },
            {Enums.MasterSex.MALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.MALE && master.masterType ==  Enums.MasterType.DARKNESS) },
        });
        
        _freeRegistrationMasters.Add(Enums.MasterType.LIGHT, new Dictionary<Enums.MasterSex, Master>
        {
            {Enums.MasterSex.FEMALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.FEMALE && master.masterType ==  Enums.MasterType.LIGHT) },
            {Enums.MasterSex.MALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.MALE && master.masterType ==  Enums.MasterType.LIGHT) },
        });
        
        _freeRegistrationMasters.Add(Enums.MasterType.FIRE, new Dictionary<Enums.MasterSex, Master>
        {
            {Enums.MasterSex.FEMALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.FEMALE && master.masterType ==  Enums.MasterType.FIRE) },
            {Enums.MasterSex.MALE, listOfFreeMasters.Find(master => master.masterSex == Enums.MasterSex.MALE && master.masterType ==  Enums.MasterType.FIRE) },
        });
        
        MastersManager.LoadingMastersComplete -= SetFreeMasters;
    }

    /// <summary>
    /// Hides both panels first so that only the panel for the current step is visible. The
    /// character step fills both logos from the lookup for currentMasterType and loads the same
    /// type sprite into both type images, for example DefaultImages/FIRE for FIRE.
    /// </summary>
    private void StartDrawScreen()
    {
        DisableAllPanels();
        switch (_currentSelectScreen)
        {
            case Enums.SelectMasterScreenType.SELECT_TYPE:
                selectTypePanel.SetActive(true);
                break;
            case Enums.SelectMasterScreenType.SELECT_CHARACTER:
                selectCharacterPanel.SetActive(true);

                characterMaleLogo.sprite = _freeRegistrationMasters[currentMasterType][Enums.MasterSex.MALE].GameIcon;
                characterFemaleLogo.sprite = _freeRegistrationMasters[currentMasterType][Enums.MasterSex.FEMALE].GameIcon;

                characterTypeImageFemale.sprite = Resources.Load<Sprite>($"DefaultImages/{currentMasterType}");
                characterTypeImageMale.sprite = Resources.Load<Sprite>($"DefaultImages/{currentMasterType}");
                
                break;
        }
    }

    private void DisableAllPanels()
    {
        selectCharacterPanel.SetActive(false);
        selectTypePanel.SetActive(false);
    }

    /// <summary>
    /// Steps back one level: from the type step it leaves this screen for the GameLogoSplash page,
    /// and from the character step it returns to the type step.
    /// </summary>
    private void ChangeScreenState()
    {
        switch (_currentSelectScreen)
        {
            case Enums.SelectMasterScreenType.SELECT_TYPE:
                DisableAllPanels();
                _currentSelectScreen = Enums.SelectMasterScreenType.SELECT_TYPE;
                ms_PageController.self.ChangePageTo("GameLogoSplash");
                break;
            case Enums.SelectMasterScreenType.SELECT_CHARACTER:
                _currentSelectScreen = Enums.SelectMasterScreenType.SELECT_TYPE;
                StartDrawScreen();
                break;
        }
    }

    private void ChooseMasterType(Enums.MasterType type)
    {
        currentMasterType = type;
        _currentSelectScreen = Enums.SelectMasterScreenType.SELECT_CHARACTER;
        StartDrawScreen();
    }

    /// <summary>
    /// Sets the chosen master and its menu icon on MastersManager, resets the panels so the next
    /// opening starts on the type panel, and deactivates the panels' shared parent to close the
    /// screen. The primary hero becomes the first unit in AllUnits whose type name matches the
    /// master type ignoring case and whose hit_points exceed 40.
    /// </summary>
    private void ChooseMasterSex(Enums.MasterSex sex)
    {
        MastersManager.Instance.currentMaster = _freeRegistrationMasters[currentMasterType][sex];
        MastersManager.Instance.currentMasterImageLogo.sprite = MastersManager.Instance.currentMaster.MenuIcon;
        
        selectCharacterPanel.SetActive(false);
        selectTypePanel.SetActive(true);
        
        selectCharacterPanel.transform.parent.gameObject.SetActive(false);
        var result = UnitManager.Instance.AllUnits.Find(monster => monster.Type.ToString().ToLower() == currentMasterType.ToString().ToLower() && monster.hit_points > 40);
        UnitManager.Instance.SelectPrimaryHero(result.unitID);
    }

}
