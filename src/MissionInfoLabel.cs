/*
 * Fills a mission label from a battleData: the boss icon from the first boss ID, the battle name,
 * and a click handler that sets the missions phase to 1 and passes the button to ProcessButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionInfoLabel : MonoBehaviour
{
    public Button selectBattle;
    public Image bossIcon;
    public Text missionName;
    [HideInInspector] public battleData myBattleData;

    public void Init(battleData bd, ms_Missions missions, ms_MissionButton btn)
    {
        myBattleData = bd;
        int[] bossIdArr = GlobalVals.stringArrToIntArr(bd.bossID);
        // The first bossID entry is parsed as an int and must match a unit in AllUnits, since its
        // icon is read directly.
        bossIcon.sprite = UnitManager.Instance.AllUnits.Find(unit => unit.unitID == int.Parse(bd.bossID[0])).GetMenuIcon();
        missionName.text = bd.battleName;
        if (selectBattle != null)
            selectBattle.onClick.AddListener(() =>
            {
                missions.phase = 1;
                missions.ProcessButton(btn);
            });
    }
}
