/*
 * Master is a serializable record for a leader, holding prices, stat bonuses, skill, sex, type and
 * icons; CSVMaster holds the same plain fields as read from a table. The full constructor derives
 * the enum fields from the sex and type strings and looks up the skill by name. The game and menu
 * icons are loaded from asset bundles only on first access.
 */
using UnityEngine;

[System.Serializable]
public class Master
{
    [SerializeField]
    public int iD;
    [SerializeField]
    public int level;
    [SerializeField]
    public int maxLevel;
    [SerializeField]
    public int priceCoins;
    [SerializeField]
    public int priceDiamonds;
    [SerializeField]
    public int atk_bonus;
    [SerializeField]
    public int hit_bonus;
    [SerializeField]
    public int currentXP;
    [SerializeField]
    private Sprite gameIcon;
    [SerializeField]
    private Sprite menuIcon;
    [SerializeField]
    public Sprite typeIcon;
    [SerializeField]
    public string name;
    [SerializeField]
    public string gameIconName;
    [SerializeField]
    public string menuIconName;
    [SerializeField]
    public string skill;
    [SerializeField]
    public string sex;
    [SerializeField]
    public string type;
    [SerializeField]
    public Enums.MasterSex masterSex;
    [SerializeField]
    public Enums.MasterType masterType;
    [SerializeField]
    public Skill MSkill;
    public bool wasBought;

    public Master()
    {
    }

    public Master(int id, string menuIconName, string gameIconName, string name, string sex, string type, int level, int maxLevel, string skill, int priceCoins, int priceDiamonds, int atk_bonus, int hit_bonus, bool wasBought)
    {
        this.iD = id;
        this.gameIconName = gameIconName;
        this.menuIconName = menuIconName;
        this.menuIcon = null;
        this.gameIcon = null;
        this.typeIcon = LoadAssetBundles.Instance.GetIconFromBundles(type.ToString());
        this.name = name;
        // Only the first character counts, case-insensitively: "f" gives FEMALE and anything else
        // MALE; an empty sex string throws at sex[0].
        this.masterSex = sex[0].ToString().ToLower() == "f" ? Enums.MasterSex.FEMALE : Enums.MasterSex.MALE;
        // After upper-casing, the type must equal a MasterType member name, or Enum.Parse throws.
        this.masterType = (Enums.MasterType)System.Enum.Parse(typeof(Enums.MasterType), type.ToUpper());
        this.level = level;
        this.maxLevel = maxLevel;
        this.skill = skill;
        // MSkill stays null when no skill has this name.
        MSkill = MastersManager.Instance.AllMasterSkills.Find(x => x.skill_name == skill);
        this.priceCoins = priceCoins;
        this.priceDiamonds = priceDiamonds;
        this.atk_bonus = atk_bonus;
        this.hit_bonus = hit_bonus;
        this.wasBought = wasBought;
    }

    /// <summary>
    /// Loaded from asset bundles on first read and cached; if the loader returns null, the next
    /// read tries again.
    /// </summary>
    public Sprite GameIcon
    {
        get
        {
            if (gameIcon == null)
            {
                gameIcon = LoadAssetBundles.Instance.GetIconFromBundles(gameIconName);
            }
            return (this.gameIcon);
        }
    }

    public Sprite MenuIcon
    {
        get
        {
            if (menuIcon == null)
            {
                menuIcon = LoadAssetBundles.Instance.GetIconFromBundles(menuIconName);
            }
            return (this.menuIcon);
        }
    }
}

[System.Serializable]
public class CSVMaster
{
    public int iD;
    public int level;
    public int maxLevel;
    public int priceCoins;
    public int priceDiamonds;
    public int atk_bonus;
    public int hit_bonus;
    public string name;
    public string gameIconName;
    public string menuIconName;
    public string skill;
    public string sex;
    public string type;
}
