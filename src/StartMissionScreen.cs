/*
 * Fills the mission briefing screen from a battleData: chapter and mission names, stamina cost,
 * boss icon, the two highlighted creep types and a row of labels for earlier missions. Init can
 * run repeatedly, so it first destroys the labels left from the previous call and replaces the
 * start button's listener.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StartMissionScreen : MonoBehaviour
{
    public Text chapterName,
        missionName,
        staminaCost;

    public Image bossIcon,
        rewardsIcon;

    public GameObject[] creepTypes;

    public Button startButton;

    public List<MissionInfoLabel> previousMissions;
    public GameObject previousMissionPrefab;
    
    [HideInInspector]
    public battleData myBattleData;
    [HideInInspector]
    public ms_Missions missions;
    [HideInInspector]
    public ms_MissionButton missionButton;
    
    public void Init(battleData bd, ms_Missions ms_mis, ms_MissionButton btn, List<ms_MissionButton> previousMissionsBD)
    {
        foreach (MissionInfoLabel missionLabel in previousMissions)
        {
            Destroy(missionLabel.gameObject);
        }
        previousMissions.Clear();
        
        myBattleData = bd;
        missions = ms_mis;
        missionButton = btn;

        chapterName.text = "- " + bd.ChapterName + " -";
        missionName.text = bd.battleName;
        staminaCost.text = bd.StaminaCost.ToString();
        // bossID[0] is parsed as an int and matched against unitID in AllUnits, so only the first
        // boss supplies the icon.
        bossIcon.sprite = UnitManager.Instance.AllUnits.Find(unit => unit.unitID == int.Parse(bd.bossID[0])).GetMenuIcon();

        foreach (GameObject creep in creepTypes) {
            creep.SetActive(false); }

        // TypeStrongWeak must hold at least two type names; each one is compared
        // case-insensitively with the creep object names, and the first match is shown.
        creepTypes.Where(creep => creep.name.ToLower() == bd.TypeStrongWeak[0].ToLower()).ToList()[0].SetActive(true);
        creepTypes.Where(creep => creep.name.ToLower() == bd.TypeStrongWeak[1].ToLower()).ToList()[0].SetActive(true);

        // Removing the old listeners keeps one click from also starting a previously shown
        // mission.
        startButton.onClick.RemoveAllListeners();
        startButton.onClick.AddListener(() =>
        {
            missions.ResetScreens();
            missions.ProcessButton(missionButton);
        });

        foreach (var mb in previousMissionsBD)
        {
            // Each clone is parented under the template's parent with worldPositionStays false,
            // and its scale and position are reset, so the parent's layout places it.
            GameObject currentGO = Instantiate(previousMissionPrefab, Vector3.zero, Quaternion.identity);
            currentGO.transform.SetParent(previousMissionPrefab.transform.parent, false);
            currentGO.transform.localScale = Vector3.one;
            currentGO.transform.localPosition = Vector3.zero;

            currentGO.GetComponent<MissionInfoLabel>().Init(mb.myBattleData, missions, mb);
            currentGO.SetActive(true);
            
            previousMissions.Add(currentGO.GetComponent<MissionInfoLabel>());
        }
    }
}
