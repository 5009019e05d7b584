/*
 * Holds two pairs of data types. skillData and monsterData are raw CSV rows that keep flags, enum
 * names and lists as text. Skill and monsterUnit are the typed forms UnitManager builds from those
 * rows. monsterUnit also carries per-player state (level, experience, inventory record) and loads
 * its icons from asset bundles on request.
 */
using UnityEngine;

[System.Serializable]
public class skillData {

    public int skillID;

    public string skill_icon;

    public string skill_name;

    public string skill_description;

    /// <summary>
    /// UnitManager treats only "yes" as true.
    /// </summary>
    public string LeaderSkill;

    /// <summary>
    /// Must match an enum member name exactly, since it is parsed with Enum.Parse.
    /// </summary>
    public string TeamRaceAffected;

    public string TeamTypeAffected;

    public string EnemyTypeAffected;

    public string TargetAllEnemies;

    public int AttacksNumber;

    public int Cooldown;

    public int Team_BonusDamage;

    public int Team_BonusHP;

    public int HealingPerTurn;

    public int DiamondsPerTurn;

}

[System.Serializable]
public class Skill {

    public int skillID;

    public Sprite skill_icon;

    public string skill_name;

    public string skill_description;

    public bool LeaderSkill;

    public Race TeamRaceAffected;

    public gemType TeamTypeAffected;

    public gemType EnemyTypeAffected;

    public bool TargetAllEnemies;

    public int AttacksNumber;

    public int Cooldown;

    public int Team_BonusDamage;

    public int Team_BonusHP;

    public int HealingPerTurn;

    public int DiamondsPerTurn;

    /// <summary>
    /// Not filled by UnitManager's CSV conversion, so it keeps its default value there.
    /// </summary>
    public Enums.AllSkills masterSkill;
}

[System.Serializable]
public class monsterData {

    public int unitID;

    /// <summary>
    /// Converted to ints only when it has more than one entry.
    /// </summary>
    public string[] encounterLevel;

    public string game_icon;

    public string menu_icon;

    public string Name;

    public string Type;

    /// <summary>
    /// Race, leaderSkill and canBeBoss are not read by UnitManager's conversion.
    /// </summary>
    public string Race;

    public string Class;

    public int Level;

    public int MaxLevel;

    public int evolveID;

    public int evolveStage;

    public string Skill;
    public string leaderSkill;

    /// <summary>
    /// Becomes monsterUnit.Cost.
    /// </summary>
    public int Value;

    public int atk_points;

    public int hit_points;

    public int attackRate;

    public int unlockChance;
    /// <summary>
    /// Null or empty becomes an empty int array on the unit.
    /// </summary>
    public string[] evolutionMaterials;

    public string canBeBoss;
}

[System.Serializable]
public class monsterUnit {

    public int unitID;

    public int[] encounterLevel;

    public Sprite game_icon;

    public Sprite menu_icon;

    public string avatar_name;
    public string portrait_name;

    public string Name;

    public gemType Type;

    public Race Race;

    public Class Class;

    public int evolveID;

    public int evolveStage;


    public Skill Skill;

    public Skill leaderSkill;

    /// <summary>
    /// Starts empty so that units built elsewhere never hold a null array here.
    /// </summary>
    public int[] evolutionMaterials = new int[0];

    public int Cost;

    /// <summary>
    /// Kept as a float although the CSV value is an int.
    /// </summary>
    public float atk_points;

    public int hit_points;

    public int attackRate;

    public int unlockChance;

    public string canBeBoss;


    public int MaxLevel;

    public int Level;

    public int Experience;


    /// <summary>
    /// Set from GlobalVals.GetUniqueID when the unit joins the inventory; it stays 0 until then.
    /// </summary>
    public int inventoryID;

    /// <summary>
    /// The server record for this unit; UpdateUnit writes changed stats back into it.
    /// </summary>
    public Inventory inventoryInf;


    /// <summary>
    /// Each call looks the sprite up in the bundles again and overwrites the cached field.
    /// </summary>
    public Sprite GetGameIcon() {
        game_icon = LoadAssetBundles.Instance.GetIconFromBundles(avatar_name);
        return game_icon;
    }
    public Sprite GetMenuIcon() {
        menu_icon = LoadAssetBundles.Instance.GetIconFromBundles(portrait_name);
        return menu_icon;
    }

    /// <summary>
    /// Uses this unit's own stats in float math. With atk 31 and hp 50 the midpoint is 40.5 here,
    /// while UnitManager.GetNxtLvlXP truncates it to 40 and uses the template's stats.
    /// </summary>
    public float ExpForTheNextLevel() {
        float pointsMid = (atk_points + hit_points) * 0.5f;
        return Level * Level * (pointsMid + Level);
    }
}
