/*
 * Shows the skill and stats of the unit in team slot 0. After 2.5 seconds it flags the leader info
 * as closed, unpauses the game and destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ms_popUp_leaderSkill : MonoBehaviour {

	public Text skillTitle;
	public Text skillDesc;
	public Text CD;
	public Text HP;
	public Text ATT;
	public Text UnitName;

	void OnEnable()
	{
		// With no unit in slot 0 or the tutorial unfinished, the popup only hides, and its timer
		// never starts.
		if (UnitManager.units_Current[0] == null || !ConversationManager.TutorialCompleted)
		{
			gameObject.SetActive(false);
			return;
		}

		if (UnitManager.units_Current[0].Skill != null)
		{
			skillTitle.text = UnitManager.units_Current[0].Skill.skill_name;
			skillDesc.text = UnitManager.units_Current[0].Skill.skill_description;
			CD.text = UnitManager.units_Current[0].Skill.Cooldown.ToString();
		}
		else
		{
			skillTitle.text = "NONE";
			skillDesc.text = "NONE";
			CD.text = "0";
		}

		HP.text = UnitManager.units_Current[0].hit_points.ToString();
		ATT.text = UnitManager.units_Current[0].atk_points.ToString();
		UnitName.text = UnitManager.units_Current[0].Name;

		StartCoroutine(Disable());
	}

	IEnumerator Disable()
	{
		yield return new WaitForSeconds(2.5f);

		ConversationManager.closedLeaderInfoForSetTarget = true;
		GlobalVals.GAME_isPaused = false;
		Destroy(gameObject);
	}
}
