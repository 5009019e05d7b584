/*
 * Shows a master's portrait, type, bonuses and skill. By default it shows the current master with
 * player XP, where level L needs L*L*(100+L); level 2 needs 4 * 102 = 408. To show a different
 * master, set m_MasterToShow and clear isCurrentMaster before enabling. That view blanks the XP
 * fields and hides the change-master button. OnDisable restores the defaults, so the next opening
 * shows the current master again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ms_master_panel : MonoBehaviour
{
    public Image Portrait, TypeImage;
    public Text Name, ExpertiseValue, ArrtibuteBonusValue, HPBonusValue, skillUnit_Name, skillUnit_info;
    public Image skillUnit, HealthBar;
    public Text XPinfo, LvLinfo;

    [HideInInspector]
    public Master m_MasterToShow;
    public GameObject ChangeMasterGO;
    [HideInInspector]
    public bool isCurrentMaster = true;
    void OnEnable()
    {
        Master masterToShow = isCurrentMaster ? MastersManager.Instance.currentMaster : m_MasterToShow;
        Portrait.sprite = masterToShow.GameIcon;
        if (isCurrentMaster)
        {
            HealthBar.fillAmount = (float)GlobalVals.ExpEarned / (float)(GlobalVals.Level * GlobalVals.Level * (100 + GlobalVals.Level));
            XPinfo.text = GlobalVals.ExpEarned.ToString() + "/" + (GlobalVals.Level * GlobalVals.Level * (100 + GlobalVals.Level)).ToString();
            LvLinfo.text = GlobalVals.Level.ToString();
        }
        else
        {
            HealthBar.fillAmount = 0f;
            XPinfo.text = string.Empty;
            LvLinfo.text = string.Empty;
        }
        ChangeMasterGO.SetActive(isCurrentMaster);
        TypeImage.sprite = masterToShow.typeIcon;
        Name.text = masterToShow.name;
        ExpertiseValue.text = masterToShow.masterType.ToString();
        ArrtibuteBonusValue.text = masterToShow.atk_bonus.ToString();
        HPBonusValue.text = masterToShow.hit_bonus.ToString();
        skillUnit.sprite = masterToShow.MSkill.skill_icon;
        skillUnit_Name.text = masterToShow.MSkill.skill_name.ToString();
        skillUnit_info.text = masterToShow.MSkill.skill_description.ToString();

    }
    void OnDisable()
    {
        isCurrentMaster = true;
        m_MasterToShow = null;
    }
}
