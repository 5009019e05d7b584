/*
 * Holds UI references, a battle row and an ID that ms_Missions fills in and reads on press.
 */
using UnityEngine;
using UnityEngine.UI;

public class ms_MissionButton : MonoBehaviour {

    public Image missionIcon;
    public battleData myBattleData;
    public Button myButton;
    public Text Stamina;
    public int ID;

    public Text difficult;
    public Text rewards;
    public Text chapterName;
    public Image m_background;
}
