/*
 * Fills an ally button for a given Master with a random unit and a random name from
 * GlobalVals.FakeUsernames, records the leader and first unit IDs on a new User, then shows the
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class uiScript_Button_Ally : MonoBehaviour
{
    public User user;
    public monsterUnit unit;
    public Master master;

    public Text UIL_Name;
    public Image UII_Master;
    public Image UII_Unit;

    public void init(Master m)
    {
        master = m;
        unit = UnitManager.Instance.AllUnits[Random.Range(0, UnitManager.Instance.AllUnits.Count)];

        user = new User();
        user.AddProperty("Leader", m.iD);
        user.AddProperty("FirstTeamMonster", unit.unitID);

        UIL_Name.text = GlobalVals.FakeUsernames[Random.Range(0, GlobalVals.FakeUsernames.Length)];
        UII_Master.sprite = m.MenuIcon;
        UII_Unit.sprite = unit.GetMenuIcon();

        gameObject.SetActive(true);
    }
}
