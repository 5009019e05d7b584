/*
 * Each frame, this shows or hides three enemy status icons. Each icon follows whether the battle
 * manager's Vengeful Spirit, Poisonous Parasite or Vampire Thirst counter is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class battle_EnemyState : MonoBehaviour {
	public Image anchor;
	public BattleManager BATTLEmanager;
	public Image state_lowArmor;
	public Image state_poisoned;
	public Image state_Vampire;

	void OnEnable () {
	// On each enable, this moves the panel up to the anchor image's height and keeps its x and z.
	transform.localPosition = new Vector3 (transform.localPosition.x, anchor.rectTransform.sizeDelta.y, transform.localPosition.z);
	}
	void Update () {
		// A counter of zero or below hides its icon, and the checks repeat every frame, so the
		// icons follow the counters with no event wiring.
		if (BATTLEmanager.skillActive_VengefulSpirit > 0){
				state_lowArmor.enabled = true;
		}
		else{
				state_lowArmor.enabled = false;
		}
		if (BATTLEmanager.skillActive_PoisonousParasite > 0){
			state_poisoned.enabled = true;
		}
		else{
			state_poisoned.enabled = false;
		}
		if (BATTLEmanager.skillActive_VampireThirst > 0){
			state_Vampire.enabled = true;
		}
		else{
			state_Vampire.enabled = false;
		}

	}
}
