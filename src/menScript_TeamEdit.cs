/*
 * Builds the team management screen from UnitManager.units_Current. It makes sure a leader exists,
 * fills the portraits and roster slots, and shows total HP and attack per element type, using the
 * leader skill's boosts. RequestChange hands a slot index to the unit list through
 * GlobalVals.unitID_toChange and hides this screen. When the screen is enabled again,
 * WaitOnInventoryLoad waits one frame and redraws everything from the team arrays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class menScript_TeamEdit : MonoBehaviour
{
    public Image uiPortrait_Leader;

    public Image[] teamAvatars;

    public Text leaderSkill_name;
    public Text leaderSkill_desc;

    public UnitManager UNITmanager;

    public menScript_ViewUnits uiObj_ViewUnits;

    public ms_te_changeUnit[] teamRoster;

    public Text stat_hp;
    public Text stat_fire;
    public Text stat_earth;
    public Text stat_light;
    public Text stat_darkness;
    public Text stat_water;

    /// <summary>
    /// Stores which team slot to replace and makes this screen the menu to return to, then opens
    /// the unit list in edit mode.
    /// </summary>
    public void RequestChange(int ID)
    {
        GlobalVals.unitID_toChange = ID;
        GlobalVals.currentMenu = gameObject;
        uiObj_ViewUnits.Enable_EditMode(inventoryMode.Editting);
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        GoogleAnalyticsV4.instance.LogScreen("Manage Screen");
        // Team data is fetched from UnitManager only after the tutorial. Before that, the arrays
        // are used as they stand.
        if(ConversationManager.TutorialCompleted)
            UnitManager.Instance.GetTeamData();
        StartCoroutine(WaitOnInventoryLoad());
    }

    IEnumerator WaitOnInventoryLoad()
    {
        menScript_mainMenu.self.PlayAudio(1);
        if (!ConversationManager.TutorialCompleted)
        {
            ConversationManager.teamEdit = true;
        }

        float multiplier = 0;

        float hp = 0;
        float fire = 0;
        float earth = 0;
        float light = 0;
        float darkness = 0;
        float water = 0;

        // Waits until the end of the frame before reading the team arrays.
        yield return new WaitForEndOfFrame();

        // Clears any pending slot change once the screen has been redrawn.
        GlobalVals.unitID_toChange = -1;

        // With no leader, the first owned unit becomes the leader. If it already sat in another
        // slot, that slot is emptied in both the runtime and save arrays, so it does not appear
        // twice.
        if (UnitManager.units_Current[0] == null)
        {
            int slot = System.Array.IndexOf(UnitManager.units_Current, UnitManager.unitData_OwnedUnits[0]);
            if (slot > 0)
            {
                UnitManager.units_Current[slot] = null;
                UnitManager.SaveData_CurrentTeam[slot] = -1;
            }
            UnitManager.units_Current[0] = UnitManager.unitData_OwnedUnits[0];
            UnitManager.SaveData_CurrentTeam[0] = UnitManager.unitData_OwnedUnits[0].inventoryID;
        }

        uiPortrait_Leader.sprite = UnitManager.units_Current[0].GetGameIcon();

        string leaderSkillName = UnitManager.units_Current[0].Skill.skill_name;

        leaderSkill_name.text = leaderSkillName;
        leaderSkill_desc.text = UnitManager.units_Current[0].Skill.skill_description;

        for (int i = 0; i < UnitManager.units_Current.Length; i++)
        {
            if (UnitManager.units_Current[i] != null)
            {
                float atk = UnitManager.units_Current[i].atk_points;
                float unitHp = UnitManager.units_Current[i].hit_points;
                // Leader skills named here scale each member's numbers before they are totalled:
                // double attack, double HP, or 1.5 times attack.
                if (leaderSkillName == "Dragon Rage") { atk *= 2; }
                else if (leaderSkillName == "Beast Master") { unitHp *= 2; }
                else if (leaderSkillName == "Human Wrath") { atk *= 1.5f; }
                else if (leaderSkillName == "Ancestral Fury") { atk *= 1.5f; }

                teamAvatars[i].enabled = true;
                teamAvatars[i].sprite = UnitManager.units_Current[i].GetMenuIcon();

                teamRoster[i].image.color = Color.white;
                teamRoster[i].unit = UnitManager.units_Current[i];
                teamRoster[i].image.sprite = UnitManager.units_Current[i].GetGameIcon();
                teamRoster[i].label.text = (UnitManager.units_Current[i].Level).ToString();

                hp += unitHp;
                // Each member's attack goes to the total for its Type, times 1.5 when the leader
                // skill affects that type. For example, attack 100 under Human Wrath with a
                // fire-affecting skill adds 100*1.5*1.5 = 225 to fire. Any other Type value adds
                // only to HP.
                switch (UnitManager.units_Current[i].Type)
                {
                    case gemType.darkness:
                        {
                            multiplier = 1;
                            if (UnitManager.units_Current[0].Skill.TeamTypeAffected == gemType.darkness)
                            {
                                multiplier = 1.5f;
                            }
                            darkness += atk * multiplier;
                            break;
                        }
                    case gemType.earth:
                        {
                            multiplier = 1;
                            if (UnitManager.units_Current[0].Skill.TeamTypeAffected == gemType.earth)
                            {
                                multiplier = 1.5f;
                            }
                            earth += atk * multiplier;
                            break;
                        }
                    case gemType.fire:
                        {
                            multiplier = 1;
                            if (UnitManager.units_Current[0].Skill.TeamTypeAffected == gemType.fire)
                            {
                                multiplier = 1.5f;
                            }
                            fire += atk * multiplier;
                            break;
                        }
                    case gemType.light:
                        {
                            multiplier = 1;
                            if (UnitManager.units_Current[0].Skill.TeamTypeAffected == gemType.light)
                            {
                                multiplier = 1.5f;
                            }
                            light += atk * multiplier;
                            break;
                        }
                    case gemType.water:
                        {
                            multiplier = 1;
                            if (UnitManager.units_Current[0].Skill.TeamTypeAffected == gemType.water)
                            {
                                multiplier = 1.5f;
                            }
                            water += atk * multiplier;
                            break;
                        }

                }
            }
            else
            {
                // Empty slots get a clear tint, no level text and a hidden avatar.
                teamRoster[i].image.color = Color.clear;
                teamRoster[i].label.text = string.Empty;
                teamAvatars[i].enabled = false;
            }
        }

        // This skill raises the HP total by half, after every member has been summed.
        if (leaderSkillName == "Fortitude Armor")
            hp *= 1.5f;

        stat_hp.text = hp.ToString();
        stat_fire.text = fire.ToString();
        stat_earth.text = earth.ToString();
        stat_light.text = light.ToString();
        stat_darkness.text = darkness.ToString();
        stat_water.text = water.ToString();
    }
}
