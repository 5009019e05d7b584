/*
 * Loads master and skill definitions from CSV tables at startup and exposes them through one
 * scene-wide instance. Start runs the steps in a fixed order: skills first, then masters, then
 * each master with no coin and no diamond price is recorded in the static earned-ID list. Only
 * after that is LoadingMastersComplete raised, so listeners can rely on both lists being filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MastersManager : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject, so
    /// Instance keeps returning the first one.
    /// </summary>
    private static MastersManager _instance;

    public static MastersManager Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion

    public Master currentMaster;
    public Image currentMasterImageLogo;

    public List<Sprite> allSkills_sprites = new List<Sprite>();
    public List<Skill> AllMasterSkills = new List<Skill>();

    public static event Action LoadingMastersComplete;
    public List<Master> MastersDataBase = new List<Master>();

    /// <summary>
    /// Static, so the IDs persist beyond this component's lifetime; Start appends only missing IDs,
    /// so a repeated run adds no duplicates.
    /// </summary>
    public static List<int> SaveData_EarnedMasters = new List<int>(); // Save data

    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

    void Start()
    {
        // Initialize All Skills
        LoadSkills();

        // Initialize the masters
        InitMasters();

        foreach (Master _master in GetFreeMasters())
        {
            if (!SaveData_EarnedMasters.Contains(_master.iD))
                SaveData_EarnedMasters.Add(_master.iD);
        }

        // Raised with no arguments; if no one has subscribed yet, the null check skips it and a
        // later subscriber never sees it.
        if (LoadingMastersComplete != null)
        {
            LoadingMastersComplete();
        }
    }
    
    void InitMasters()
    {
        MastersDataBase = new List<Master>();

        CSVMap map = new CSVMap(typeof(CSVMaster));

        ArrayList MasterData = map.loadCsvFromFile("masters");
        // Drops the final loaded row before conversion; the same trim is applied to each CSV load
        // in these files.
        MasterData.RemoveAt(MasterData.Count - 1);

        foreach (CSVMaster mastercsv in MasterData)
        {
            Master newmaster = new Master(mastercsv.iD, mastercsv.menuIconName, mastercsv.gameIconName, mastercsv.name, mastercsv.sex, mastercsv.type, mastercsv.level, mastercsv.maxLevel, mastercsv.skill, mastercsv.priceCoins, mastercsv.priceDiamonds, mastercsv.atk_bonus, mastercsv.hit_bonus, false);

            MastersDataBase.Add(newmaster);
        }
    }

    void LoadSkills()
    {
        CSVMap map = new CSVMap(typeof(skillData));

        ArrayList SkillData = map.loadCsvFromFile("unit&masterSkills");
        SkillData.RemoveAt(SkillData.Count - 1);
       
        Skill newSkill;

        foreach (skillData tempSkill in SkillData)
        {
            newSkill = new Skill();
            newSkill.skillID = tempSkill.skillID;
            // Icons load from the Resources folder by name; a missing file yields a null sprite
            // rather than an error.
            newSkill.skill_icon = Resources.Load<Sprite>("FakemonSkills/" + tempSkill.skill_icon);
            newSkill.skill_name = tempSkill.skill_name;
            newSkill.skill_description = tempSkill.skill_description;
            // Flags are true only for the exact lowercase text yes; Enum.Parse throws on any race
            // or type text that matches no member.
            newSkill.LeaderSkill = tempSkill.LeaderSkill == "yes";
            newSkill.TeamRaceAffected = (Race)Enum.Parse(typeof(Race), tempSkill.TeamRaceAffected);
            newSkill.TeamTypeAffected = (gemType)Enum.Parse(typeof(gemType), tempSkill.TeamTypeAffected);
            newSkill.EnemyTypeAffected = (gemType)Enum.Parse(typeof(gemType), tempSkill.EnemyTypeAffected);
            newSkill.TargetAllEnemies = tempSkill.TargetAllEnemies == "yes";
            newSkill.AttacksNumber = tempSkill.AttacksNumber;
            newSkill.Cooldown = tempSkill.Cooldown;
            newSkill.Team_BonusDamage = tempSkill.Team_BonusDamage;
            newSkill.Team_BonusHP = tempSkill.Team_BonusHP;
            newSkill.HealingPerTurn = tempSkill.HealingPerTurn;
            newSkill.DiamondsPerTurn = tempSkill.DiamondsPerTurn;
            AllMasterSkills.Add(newSkill);
        }
    }

    /// <summary>
    /// A master is free only when both its coin and diamond prices are zero.
    /// </summary>
    public List<Master> GetFreeMasters()
    {
        return MastersDataBase.FindAll(master => master.priceCoins == 0 && master.priceDiamonds == 0);
    }
}
