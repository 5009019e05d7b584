/*
 * Persistent manager that rebuilds the catalogue of skills and unit templates from two CSV files
 * whenever the MainMenu scene loads. It keeps the player's owned units and five-slot team in
 * static fields. Owned units are mirrored as inventory records on DatabaseManager.currentUser, and
 * the team is saved as a pipe-separated user property. Order matters: the catalogue must be loaded
 * before LoadInventory, which fills each owned unit from its AllUnits template. GetTeamData needs
 * inventoryUnits filled first. SetUnitData re-resolves team members against the owned list and
 * saves them.
 */
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UnitManager : MonoBehaviour {
    /// <summary>
    /// Only the first instance to run Awake sets this; a later instance leaves it unchanged.
    /// </summary>
    public static UnitManager Instance;
    public menScript_mainMenu MainMenu;

    public List<Sprite> allSkills_sprites = new List<Sprite>();

    public List<monsterData> allUnits_info = new List<monsterData>();

    public List<monsterUnit> AllUnits = new List<monsterUnit>();
    public List<Skill> AllSkills = new List<Skill>();

    public List<monsterUnit> PotentialEnemies = new List<monsterUnit>();

    /// <summary>
    /// Team slots, with slot 0 holding the leader chosen in SelectPrimaryHero. A null entry is an
    /// empty slot.
    /// </summary>
    public static monsterUnit[] units_Current = new monsterUnit[5];

    public Sprite[] allTypes_sprites;

    public static bool[] allUnits_unlocked;

    /// <summary>
    /// Same slots as units_Current, but holding inventory IDs, with -1 for an empty slot.
    /// </summary>
    public static int[] SaveData_CurrentTeam = new int[] { -1, -1, -1, -1, -1 };
    public static int[] SaveData_OwnedUnits;
    public static int[] SaveData_OwnedUnits_Exp;
    public static int[] SaveData_OwnedUnits_Lvl;
    public static int[] SaveData_OwnedUnits_inventoryID;

    /// <summary>
    /// False while the catalogue is being rebuilt; becomes true once the first unit row is added.
    /// </summary>
    public bool m_unitsLoaded { get; protected set; }

    private void Awake() {
        if (Instance == null) {
            Instance = this;
        }
        DontDestroyOnLoad(gameObject);
        m_unitsLoaded = false;
    }

    /// <summary>
    /// Runs the loader for the scene already active, alongside the sceneLoaded subscription. The
    /// loader clears its lists first, so a repeat run does not duplicate entries.
    /// </summary>
    private void Start() {
        OnLevelFinishedLoading(SceneManager.GetActiveScene(), LoadSceneMode.Single);
    }

    private void OnEnable() {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    private void OnDisable() {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
        if (scene.name != "MainMenu") return;
        m_unitsLoaded = false;
        AllSkills.Clear();
        AllUnits.Clear();

        // Both names refer to one list object, so skills added below are visible through
        // GlobalVals too.
        GlobalVals.AllSkills = AllSkills;

        CSVMap skillMap = new CSVMap(typeof(skillData));
        ArrayList csvSkillData = skillMap.loadCsvFromFile("unit&masterSkills");
        // The last parsed row is dropped before conversion, so each file must yield at least one
        // row; the same is done for the unit file.
        csvSkillData.RemoveAt(csvSkillData.Count - 1);

        foreach (skillData skill in csvSkillData) {
            Skill newSkill = new Skill();
            newSkill.skillID = skill.skillID;
            // The icon is matched by sprite name; it stays null when no sprite in
            // allSkills_sprites has that name.
            newSkill.skill_icon = allSkills_sprites.Find(item => item.name == skill.skill_icon);
            newSkill.skill_name = skill.skill_name;
            newSkill.skill_description = skill.skill_description;
            // Only the exact text "yes" becomes true; any other cell text becomes false.
            newSkill.LeaderSkill = skill.LeaderSkill == "yes";
            // Enum.Parse throws on a name that is not in the enum, which stops the whole load.
            newSkill.TeamRaceAffected = (Race)Enum.Parse(typeof(Race), skill.TeamRaceAffected);
            newSkill.TeamTypeAffected = (gemType)Enum.Parse(typeof(gemType), skill.TeamTypeAffected);
            newSkill.EnemyTypeAffected = (gemType)Enum.Parse(typeof(gemType), skill.EnemyTypeAffected);
            newSkill.TargetAllEnemies = skill.TargetAllEnemies == "yes";
            newSkill.AttacksNumber = skill.AttacksNumber;
            newSkill.Cooldown = skill.Cooldown;
            newSkill.Team_BonusDamage = skill.Team_BonusDamage;
            newSkill.Team_BonusHP = skill.Team_BonusHP;
            newSkill.HealingPerTurn = skill.HealingPerTurn;
            newSkill.DiamondsPerTurn = skill.DiamondsPerTurn;
            AllSkills.Add(newSkill);
        }

        CSVMap unitMap = new CSVMap(typeof(monsterData));
        ArrayList csvUnitData = unitMap.loadCsvFromFile("monsterUnits");
        csvUnitData.RemoveAt(csvUnitData.Count - 1);

        foreach (monsterData unit in csvUnitData) {
            monsterUnit newUnit = new monsterUnit();
            newUnit.unitID = unit.unitID;
            // Converted only when the list has more than one entry; otherwise the unit keeps its
            // default null array.
            if (unit.encounterLevel.Length > 1) {
                newUnit.encounterLevel = GlobalVals.stringArrToIntArr(unit.encounterLevel);
            }
            newUnit.portrait_name = unit.menu_icon;
            newUnit.avatar_name = unit.game_icon;
            newUnit.Name = unit.Name;
            newUnit.Type = (gemType)Enum.Parse(typeof(gemType), unit.Type);
            newUnit.Class = (Class)Enum.Parse(typeof(Class), unit.Class);
            newUnit.Level = unit.Level;
            newUnit.MaxLevel = unit.MaxLevel;
            newUnit.evolveID = unit.evolveID;
            newUnit.evolveStage = unit.evolveStage;
            // The skill is resolved by name against AllSkills, which is why skills are built
            // first. It is null when no skill has that name.
            newUnit.Skill = AllSkills.Find(item => item.skill_name == unit.Skill);
            newUnit.Cost = unit.Value;
            newUnit.atk_points = unit.atk_points;
            newUnit.hit_points = unit.hit_points;
            newUnit.attackRate = unit.attackRate;
            newUnit.unlockChance = unit.unlockChance;
            // A missing or empty list becomes an empty array on both the row and the unit, so
            // later code can read Length safely.
            if (unit.evolutionMaterials != null && unit.evolutionMaterials.Length >= 1) {
                newUnit.evolutionMaterials = GlobalVals.stringArrToIntArr(unit.evolutionMaterials);
            } else {
                unit.evolutionMaterials = new string[0];
                newUnit.evolutionMaterials = new int[0];
            }

            AllUnits.Add(newUnit);
            m_unitsLoaded = true;
        }

    }

    /// <summary>
    /// Puts the catalogue object itself into slot 0. AddUnitToInventory then sets its inventoryID
    /// and inventoryInf, so the AllUnits entry becomes the owned unit. The team is saved and the
    /// tutorial restarted.
    /// </summary>
    public void SelectPrimaryHero(int ID) {
        DatabaseManager.ChosenLeader = ID;
        menScript_mainMenu.self.PlayAudio(Enums.audio.Menu);

        if (units_Current == null || units_Current.Length == 0) {
            units_Current = new monsterUnit[5];
        }
        units_Current[0] = AllUnits.Find(item => item.unitID == ID);
        AddNewUnitToTeam(units_Current[0]);
        InitTutorial();
    }

    public static void InitTutorial() {
        ConversationManager.TutorialCompleted = false;
        ConversationManager.Instance.Initializetutorial();
        menScript_mainMenu.self.init();
    }

    public static void GetUnitsData() {
        unitData_OwnedUnits.Clear();
    }

    /// <summary>
    /// For each slot, swaps the team member for the owned unit with the same inventoryID, which
    /// gives null once it is no longer owned. It then writes that ID or -1 and saves the team as
    /// IDs each followed by "|". For example, team 17 alone saves "17|-1|-1|-1|-1|", and
    /// GetTeamData strips the trailing pipe.
    /// </summary>
    public static void SetUnitData() {
        for (int i = 0; i < SaveData_CurrentTeam.Length; i++) {
            if (i < units_Current.Length && units_Current[i] != null) units_Current[i] = unitData_OwnedUnits.Find(unit => unit.inventoryID == units_Current[i].inventoryID);
            if (i < units_Current.Length && units_Current[i] != null)
                SaveData_CurrentTeam[i] = units_Current[i].inventoryID;
            else SaveData_CurrentTeam[i] = -1;
        }
        if (DatabaseManager.UserAuthenticated) {
            string res = string.Empty;
            for (int i = 0; i < SaveData_CurrentTeam.Length; i++) {
                res += SaveData_CurrentTeam[i] + "|";
            }
            DatabaseManager.currentUser.AddProperty("SaveData_CurrentTeam", res);
            DatabaseManager.self.UpdateUserProfile();
        }
    }

    public static void ModifyTeam(int slot, int invID) {
        SaveData_CurrentTeam[slot] = invID;
        SetUnitData();
    }

    /// <summary>
    /// Checked against both owned lists before any unit is added.
    /// </summary>
    public static int MaxInventorySize = 25;

    /// <summary>
    /// Holds the same unit objects as inventoryUnits; UpdateInventory copies this list into that
    /// one.
    /// </summary>
    public static List<monsterUnit> unitData_OwnedUnits = new List<monsterUnit>();
    public static List<monsterUnit> inventoryUnits = new List<monsterUnit>();

    public void UpdateInventory() {
        inventoryUnits.Clear();

        for (int i = 0; i < unitData_OwnedUnits.Count; i++) {
            inventoryUnits.Add(unitData_OwnedUnits[i]);
        }
    }

    /// <summary>
    /// Writes the unit's current stats onto its existing inventory record and sends it again.
    /// inventoryInf must already be set by AddUnitToInventory or LoadInventory.
    /// </summary>
    public void UpdateUnit(monsterUnit unit) {
        unit.inventoryInf.AddProperty("Cost", unit.Cost);
        unit.inventoryInf.AddProperty("atk_points", unit.atk_points);
        unit.inventoryInf.AddProperty("hit_points", unit.hit_points);
        unit.inventoryInf.AddProperty("Level", unit.Level);
        unit.inventoryInf.AddProperty("Experience", unit.Experience);

        DatabaseManager.currentUser.AddInventory(unit.inventoryInf);
    }

    /// <summary>
    /// Returns null and changes nothing when either list already has 25 units. Otherwise one new
    /// unique ID serves as both the unit's inventoryID and the record ID. A unit named Foo given ID
    /// 42 is stored as "Foo:42".
    /// </summary>
    public static monsterUnit AddUnitToInventory(monsterUnit unit) {
        if (inventoryUnits.Count >= MaxInventorySize || unitData_OwnedUnits.Count >= MaxInventorySize) {
            menScript_mainMenu.self.uiPopup_Confirm.Show(DatabaseManager.GetPrefsPromp(10), "Your inventory is full!", true, false);
            return null;
        }

        int unitID = GlobalVals.GetUniqueID();
        unit.inventoryID = unitID;

        Inventory inventory = new Inventory();
        inventory.Name = unit.Name + ":" + unitID;
        inventory.Quantity = 1;
        inventory.ID = unitID;
        inventory.AddProperty("unitID", unit.unitID);
        inventory.AddProperty("Cost", unit.Cost);
        inventory.AddProperty("atk_points", unit.atk_points);
        inventory.AddProperty("hit_points", unit.hit_points);
        inventory.AddProperty("Level", unit.Level);
        inventory.AddProperty("Experience", unit.Experience);
        unit.inventoryInf = inventory;

        unitData_OwnedUnits.Add(unit);
        inventoryUnits.Add(unit);

        DatabaseManager.currentUser.AddInventory(inventory);
        return unit;
    }

    /// <summary>
    /// Only unitData_OwnedUnits is updated here. inventoryUnits keeps the entry until
    /// UpdateInventory or LoadInventory rebuilds it, and the team is re-saved even when no record
    /// matched.
    /// </summary>
    public static void RemoveUnitFromInventory(monsterUnit toRemove) {
        List<Inventory> userInventories = DatabaseManager.currentUser.InventoryList;

        foreach (Inventory inventory in userInventories) {
            if (inventory.ID == toRemove.inventoryID) {
                DatabaseManager.currentUser.RemoveInventory(inventory);
                // IndexOf compares references, so toRemove must be the very object held in the
                // owned list.
                unitData_OwnedUnits.RemoveAt(unitData_OwnedUnits.IndexOf(toRemove));
                break;
            }
        }

        if (GlobalVals.current_inventoryMode == inventoryMode.Selling)
            menScript_mainMenu.self.StartCoroutine("RefreshViewUnit");
        SetUnitData();
    }

    public static void RemoveUnitFromInventory(List<monsterUnit> toRemove) {
        Instance.RemovingUnitFromInventory(toRemove);
    }

    /// <summary>
    /// Matches by inventoryID rather than by reference. Units with no server record are skipped.
    /// Afterwards the team is re-saved and the inventory mode is set back to
    /// SellMonsterPopup.lastInventoryMode.
    /// </summary>
    public void RemovingUnitFromInventory(List<monsterUnit> toRemove) {
        foreach (monsterUnit monterUnit in toRemove) {
            Inventory standingUnit = DatabaseManager.currentUser.InventoryList.Find(unit => unit.ID == monterUnit.inventoryID);
            if (standingUnit != null) {
                DatabaseManager.currentUser.RemoveInventory(standingUnit);
                if (unitData_OwnedUnits.Exists(unit => unit.inventoryID == monterUnit.inventoryID)) {
                    unitData_OwnedUnits.RemoveAll(unit => unit.inventoryID == monterUnit.inventoryID);
                }
            }
        }
        SetUnitData();
        if (GlobalVals.current_inventoryMode == inventoryMode.Selling)
            menScript_mainMenu.self.StartCoroutine("RefreshViewUnit");
        GlobalVals.current_inventoryMode = SellMonsterPopup.lastInventoryMode;
    }

    /// <summary>
    /// Rebuilds both owned lists from the server records. Stats come from each record and
    /// everything else from the AllUnits template with the same unitID. Mode 2 skips restoring the
    /// team.
    /// </summary>
    public void LoadInventory(int mode = 0) {
        //load the inventory for this user
        inventoryUnits.Clear();
        unitData_OwnedUnits.Clear();

        List<Inventory> userInventories = DatabaseManager.currentUser.InventoryList;

        foreach (Inventory inventory in userInventories) {
            monsterUnit newUnit = new monsterUnit();

            newUnit.inventoryID = inventory.ID;
            inventory.GetProperty("unitID", out newUnit.unitID);
            inventory.GetProperty("Cost", out newUnit.Cost);
            inventory.GetProperty("atk_points", out newUnit.atk_points);
            inventory.GetProperty("hit_points", out newUnit.hit_points);
            inventory.GetProperty("Level", out newUnit.Level);
            inventory.GetProperty("Experience", out newUnit.Experience);

            monsterUnit baseUnit = Instance.AllUnits.Find(unit => unit.unitID == newUnit.unitID);

            // Records with unitID -1 are skipped. Every other unitID must exist in AllUnits, or
            // baseUnit is null below.
            if (newUnit.unitID == -1) continue;
            newUnit.encounterLevel = baseUnit.encounterLevel;
            newUnit.avatar_name = baseUnit.avatar_name;
            newUnit.portrait_name = baseUnit.portrait_name;
            newUnit.Name = baseUnit.Name;
            newUnit.Type = baseUnit.Type;
            newUnit.Class = baseUnit.Class;
            newUnit.MaxLevel = baseUnit.MaxLevel;
            newUnit.evolveID = baseUnit.evolveID;
            newUnit.evolveStage = baseUnit.evolveStage;
            newUnit.Skill = AllUnits.Find(unit => unit.unitID == newUnit.unitID).Skill;

            newUnit.attackRate = baseUnit.attackRate;
            newUnit.unlockChance = baseUnit.unlockChance;
            // These arrays are shared with the template rather than copied, so changing one
            // changes the other.
            newUnit.evolutionMaterials = baseUnit.evolutionMaterials;
            newUnit.canBeBoss = baseUnit.canBeBoss;

            newUnit.inventoryInf = inventory;

            unitData_OwnedUnits.Add(newUnit);
            inventoryUnits.Add(newUnit);
        }
        if (mode != 2) {
            GetTeamData();
        }
    }

    /// <summary>
    /// Expects a property such as "17|-1|-1|-1|-1|": the last character is cut, the rest is split
    /// on "|", and at most five entries are allowed. Slots whose ID is not found in inventoryUnits
    /// become null, and slots beyond the saved count keep their old values.
    /// </summary>
    public void GetTeamData() {
        string team;
        DatabaseManager.currentUser.GetProperty("SaveData_CurrentTeam", out team);
        team = team.Substring(0, team.Length - 1);
        string[] teamArray = team.Split(new char[] { '|' });

        for (int i = 0; i < teamArray.Length; i++) {
            SaveData_CurrentTeam[i] = int.Parse(teamArray[i]);
            if (SaveData_CurrentTeam[i] != -1) {
                units_Current[i] = inventoryUnits.Find(unit => unit.inventoryID == SaveData_CurrentTeam[i]);
            } else {
                units_Current[i] = null;
            }
        }
    }

    public void AddNewUnitToTeam(monsterUnit unit) {
        AddUnitToInventory(unit);
        // When the inventory is full, the unit keeps whatever inventoryID it had before, and that
        // ID goes into slot 0.
        ModifyTeam(0, unit.inventoryID);
    }

    /// <summary>
    /// Uses the template's base stats and truncates their midpoint to an int. With atk 30 and hp
    /// 50, iStats is 40, and level 3 needs 3·3·(40+3) = 387.
    /// </summary>
    public static int GetNxtLvlXP(monsterUnit processing) {
        monsterUnit unit = menScript_mainMenu.self.UNITmanager.AllUnits.Find(unit1 => unit1.unitID == processing.unitID);
        int iStats = (int)((unit.atk_points + unit.hit_points) * 0.5f);
        return processing.Level * processing.Level * (iStats + processing.Level);
    }
}
