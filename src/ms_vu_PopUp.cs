/*
 * Fills a unit detail popup from Unit each time it is enabled, so Unit has to be set before
 * activation, as ViewUnit_Profile does for the profile popup. Any field except Name may be left
 * unassigned, and it is then skipped. The evolve and fuse buttons appear only after the tutorial,
 * and only when the unit has evolution materials or levels left.
 */
using UnityEngine;
using UnityEngine.UI;

public class ms_vu_PopUp : MonoBehaviour {

	public UnitManager UNITmanager;
	public monsterUnit Unit;


	public Image Portrait, Avatar, Type;
	public Text Name, Stage, Level, HP, ATT, NextLvl, XPinf, Class, Cost, Guild, Race;
	public Text Cooldown;

	public Image skillUnit;
	public Text skillUnit_Name;
	public Text skillUnit_info;

	public Image skillLeader;
	public Text skillLeader_Name;
	public Text skillLeader_info;

	public ms_vu_PopUp PopUp_Profile;

	public GameObject bttn_EvolveUnit;
	public GameObject bttn_FuseUnit;

	public void ViewUnit_Profile ()
	{
		PopUp_Profile.Unit = this.Unit;
		PopUp_Profile.gameObject.SetActive(true);
	}

	void OnEnable()
	{
		if (Portrait != null)
			Portrait.sprite = Unit.GetMenuIcon();

		if (Avatar != null)
			Avatar.sprite = Unit.GetGameIcon();

		if (Type != null)
			Type.sprite = UNITmanager.allTypes_sprites[(int)Unit.Type];


		Name.text = Unit.Name;


		if (Stage != null)		Stage.text = Unit.evolveStage.ToString();
		if (Level != null)		Level.text = Unit.Level+"/"+Unit.MaxLevel;
		if (HP != null)			HP.text = Unit.hit_points.ToString();
		if (ATT != null)		ATT.text = Unit.atk_points.ToString();
		// Shows the XP still needed: a next-level threshold of 500 with 320 experience gives 180.
		if (NextLvl != null)	NextLvl.text = (UnitManager.GetNxtLvlXP(Unit)-Unit.Experience).ToString();

		if (XPinf != null)
			XPinf.text = Unit.Experience+"/"+UnitManager.GetNxtLvlXP(Unit);

		if (Class != null)		Class.text = Unit.Class.ToString();

		if (Cost != null)		Cost.text = Unit.Cost.ToString();
		if (Guild != null)		Guild.text = Unit.Type.ToString();

		// When the unit has no skill, the skill fields are left as they last were.
		if (Unit.Skill != null)
		{

			if (Cooldown != null)	Cooldown.text = Unit.Skill.Cooldown.ToString();

			if (skillUnit != null)			skillUnit.sprite = Unit.Skill.skill_icon;
			if (skillUnit_Name != null)		skillUnit_Name.text = Unit.Skill.skill_name;
			if (skillUnit_info != null)		skillUnit_info.text = Unit.Skill.skill_description;

			if (skillLeader_Name != null)	skillLeader_Name.text = Unit.Skill.skill_name;
			if (skillLeader_info != null)	skillLeader_info.text = Unit.Skill.skill_description;

		}


		if (bttn_EvolveUnit != null)
		{
			bttn_EvolveUnit.SetActive(true);

			// A unit with one or no evolution material entries hides the evolve button.
			if (Unit.evolutionMaterials.Length <= 1 || !ConversationManager.TutorialCompleted)
				bttn_EvolveUnit.SetActive(false);
		}

		if (bttn_FuseUnit != null)
		{
			bttn_FuseUnit.SetActive(true);

			if (Unit.Level >= Unit.MaxLevel || !ConversationManager.TutorialCompleted)
				bttn_FuseUnit.SetActive(false);
		}
	}
}
