/*
 * Runs one enemy in battle. init rolls its level and health from the battle manager's level range
 * and difficulty data, then starts a coroutine that watches MovesTillAttack and strikes the
 * player's health bar when it runs out. OnTurnUpdate moves that counter down once per turn, and
 * ForceCD sets it directly. takeDamage applies type bonuses and skill multipliers and updates the
 * health bar; on death it grants coins and experience, may award a collection card, then plays a
 * death animation before fading. During the tutorial, ConversationManager flags pause the
 * countdown, block deaths, boost damage and drive avatar animations.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class battle_EnemyUnit : MonoBehaviour {
	public int ID;

	public UnitManager UNITmanager;
	public BattleManager BATTLEmanager;
	public Image Avatar;
	public monsterUnit Unit;
	public float startingHealth;
	public float currentHealth;
	
	/// <summary>
	/// Doubles enemy health, attack and experience rewards alike.
	/// </summary>
	const int GAMEPLAYFACTOR = 2;
	public Image healthBar;
	public Image typeIcon;
	public GameObject
		counterDamage,
		targetReticule;
	public GameObject
[]	attackEffect;

	public GameObject
		CollectionCard;

	public Transform myTrans;
	public battle_HealthBar playerHealthBar;
	public Text uiObj_MovesTillAttack;
	int 

stamp_state_scale = -1;
	public int MovesTillAttack;
	public int PowerLevel;

	ScaleTo anim_scale;
	ScaleTo cd_anim_scale;

	public uiFader anim_fade;

	/// <summary>
	/// Parsed in init from the battle data and used to scale both health and outgoing attack.
	/// </summary>
	float difficultyMultiplier;

	public GameObject[] objectsToHide;
	public Vector3[] PossiblePositions;
	public Animator unitAnimator;

	float AttackValue {
		get {
			return Unit.atk_points*GAMEPLAYFACTOR;
		}
	}

	void Start () {
		myTrans = transform;
	}
	public void init (monsterUnit u) {
		// Reset Visibility
		foreach(GameObject go in objectsToHide) {
			go.SetActive(true);
		}



		Unit = u;
		Avatar.sprite = Unit.GetGameIcon();
		typeIcon.sprite = BATTLEmanager.icons_types[(int)Unit.Type];
			
		// Integer Random.Range excludes its upper bound, so the +1 makes levelRange[1] reachable;
		// a range of 3..5 rolls 3, 4 or 5.
		Unit.Level = UnityEngine.Random.Range(BATTLEmanager.levelRange[0], BATTLEmanager.levelRange[1]+1);

		if (BATTLEmanager.isBossWave) {
			// Index 1 of difficultyMultiplier holds the boss-wave value and index 0 the
			// normal-wave value.
			difficultyMultiplier = float.Parse (BATTLEmanager.game_battleData.difficultyMultiplier [1], System.Globalization.NumberStyles.Float);
			currentHealth = Unit.hit_points * difficultyMultiplier * Unit.Level;
		} else {
			difficultyMultiplier = float.Parse (BATTLEmanager.game_battleData.difficultyMultiplier [0], System.Globalization.NumberStyles.Float);
			currentHealth = Unit.hit_points * difficultyMultiplier * Unit.Level;
		}

		// Example: hit_points 50, multiplier 1.5 and level 4 give 300, which doubles to 600.
		currentHealth*=GAMEPLAYFACTOR;
			PowerLevel = (int)(Unit.hit_points + Unit.atk_points);
		startingHealth = currentHealth;
		healthBar.fillAmount = 1;
			
		MovesTillAttack = Unit.attackRate;
		// Stops a countdown started by name before starting a fresh one.
		StopCoroutine("customUpdate");
		StartCoroutine("customUpdate");

		// These ScaleTo components are fetched only while the tutorial is unfinished, and Update
		// only uses them then.
		if (!ConversationManager.TutorialCompleted){
			anim_scale = Avatar.gameObject.GetComponent<ScaleTo>();
			cd_anim_scale = uiObj_MovesTillAttack.gameObject.GetComponent<ScaleTo>();
		}

		Avatar.preserveAspect = true;
	}

/// <summary>
/// Called once per turn, this is what moves the countdown toward an attack; the coroutine only
/// watches it. A tutorial PauseCD skips the decrement. With Mind Control active, an enemy below
/// half its starting health also takes its own atk_points as damage.
/// </summary>
public void OnTurnUpdate () {
	if (!ConversationManager.TutorialCompleted){
		if (ConversationManager.PauseCD){
			return;
		}
	}
	
	MovesTillAttack--;
		if (BATTLEmanager.skillActive_MindControl){
			if (currentHealth < startingHealth*.5f)
				takeDamage(Unit.atk_points);
		}

}

	/// <summary>
	/// Each matching pair adds 30%, so 100 damage from a light unit to a darkness enemy becomes
	/// 130. The pairs are darkness and light both ways, plus air hitting fire, earth hitting air
	/// and fire hitting earth.
	/// </summary>
	public void takeDamage (float dmg, monsterUnit u) {
		if (Unit.Type == gemType.darkness && u.Type == gemType.light){
			dmg += dmg*.3f;
		}

		if (Unit.Type == gemType.light && u.Type == gemType.darkness){
			dmg += dmg*.3f;
		}

		if (Unit.Type == gemType.fire && u.Type == gemType.air){
			dmg += dmg*.3f;
		}
		if (Unit.Type == gemType.air && u.Type == gemType.earth){
			dmg += dmg*.3f;
		}
		if (Unit.Type == gemType.earth && u.Type == gemType.fire){
			dmg += dmg*.3f;
		}
		takeDamage(dmg);
	}
	public void takeDamage (float dmg) {
		// An enemy at zero health or below ignores further hits, so the reward and death steps
		// below run once.
		if (currentHealth <= 0)
			return;


		if (!ConversationManager.TutorialCompleted){
			if ( ConversationManager.MonstersCantDie)
				return;
			
			// In the tutorial, damage is multiplied by 1000 unless MonstersCantDie blocks it
			// entirely.
			dmg*= 1000;
		}

		if (BATTLEmanager.skillActive_VengefulSpirit > 0)
		{	
			dmg *= BATTLEmanager.skillActive_VengefulSpiritMultiplayer;
		}
		currentHealth -= dmg;

		GameObject effect= Instantiate(counterDamage, Vector3.zero, Quaternion.identity);
		effect.transform.SetParent(myTrans);
		effect.transform.position = myTrans.position;
		effect.GetComponent<Text>().text = ((int)(dmg)).ToString();

		healthBar.fillAmount = currentHealth/startingHealth;
			
		if (currentHealth <= 0) {
			GameManager.self.PlayAudio(7);
			// Example: level 4 and atk_points 10 give 20 coins and (int)10 × 2 = 20 experience.
			ms_Rewards.CoinsFound += (int)(Unit.Level*Unit.atk_points*.5f);
			ms_Rewards.ExpEarned+= ((int)(Unit.Level*Unit.atk_points*.25f)*GAMEPLAYFACTOR);
				
			foreach(GameObject go in objectsToHide) {
				go.SetActive(false);
			}

				if (BATTLEmanager.CurrentTarget == this)
					BATTLEmanager.CurrentTarget = null;
			// Random.Range(0, 100) returns 0 to 99, so CardFindChance acts as a percent, and each
			// find lowers it by 2 to 4. In the tutorial, the first two kills always drop a card.
			if (UnityEngine.Random.Range(0, 100) < BattleManager.CardFindChance || (!ConversationManager.TutorialCompleted && ConversationManager.UnitsFound < 2)) {

				BattleManager.CardFindChance -=UnityEngine.Random.Range(2, 5);
				BattleManager.FoundUnit = true;

				ConversationManager.UnitsFound++;
				ms_Rewards.foundUnits.Add(Unit);			
				effect = Instantiate(CollectionCard, myTrans.position, Quaternion.identity);
				// Parented to CanvasUI with its world position kept, so the card stays visible
				// after this enemy is deactivated.
				effect.transform.SetParent(GameObject.Find("CanvasUI").transform, true);
				effect.GetComponent<ms_CollectionCard>().Monster = this;
			}

			Death ();
		}
	}

	public void Death () {
		StartCoroutine (OnDeathWait ());
	}

	/// <summary>
	/// Gives the death animation half a second before the fade starts and this object is
	/// deactivated.
	/// </summary>
	IEnumerator OnDeathWait () {
		
		unitAnimator.Play("UnitDeathEffect");
		yield return new WaitForSeconds (0.5f);

		anim_fade.Hide();
		gameObject.SetActive (false);
	}


	/// <summary>
	/// Resets the countdown, then each frame shows the reticule when this enemy is the current
	/// target and labels the remaining moves. Once the counter reaches zero or below and the enemy
	/// is alive, it spawns the attack effect for its type, carrying the damage, and starts the next
	/// cycle.
	/// </summary>
	IEnumerator customUpdate () {
	
		MovesTillAttack = Unit.attackRate;

		while (MovesTillAttack > 0) {
			if (BATTLEmanager.CurrentTarget == this) {
				targetReticule.SetActive(true);
			}
			else{
				targetReticule.SetActive(false);
			}


			uiObj_MovesTillAttack.text = "CD " + MovesTillAttack;
			yield return null;
		}

		if (currentHealth > 0) {
			GameManager.self.PlayAudio(13);

			GameObject effect= Instantiate(attackEffect[(int)Unit.Type], myTrans.position, Quaternion.identity);

			// Damage is atk_points × 2 × difficulty, halved if the lead player unit's skill
			// affects this enemy type, times the Royal Guard multiplier when active, and halved
			// again when skillActiveDamageRecieved is set. For example, atk 10 at multiplier 1.5
			// gives 30, or 15 after one halving.
			float new_atk_value = AttackValue;
		
			new_atk_value*=difficultyMultiplier;

			if (UnitManager.units_Current[0].Skill!= null){
				if (UnitManager.units_Current[0].Skill.EnemyTypeAffected == Unit.Type){
					new_atk_value*=.5f;
				}
			}

			if (BATTLEmanager.skillActive_RoyalGuard > 0)
			{
				new_atk_value *= BATTLEmanager.skillActive_RoyalGuardMultiplayer;
			}
			if (BattleManager.self.skillActiveDamageRecieved)
			{
				new_atk_value *= 0.5f;
			}

			effect.GetComponent<attackEffect>().init(playerHealthBar, new_atk_value);
			StartCoroutine (customUpdate());
		}
	}

	/// <summary>
	/// Refreshes the label right away rather than waiting for the coroutine's next frame.
	/// </summary>
	public void ForceCD (int CD) {
		MovesTillAttack = CD;
		uiObj_MovesTillAttack.text = "CD " + MovesTillAttack;

	}
		
	/// <summary>
	/// Tutorial only: changes the avatar's scale pulse when ShowCreature changes, and enables the
	/// countdown label's pulse while ShowCD is set.
	/// </summary>
	void Update () {
		if (!ConversationManager.TutorialCompleted){
			if (ConversationManager.ShowCreature){
				if (stamp_state_scale != 1){
					anim_scale.EndScale = new Vector3(1.1f, 1.1f, 1.1f);
					anim_scale.Duration = 0.5f;
					stamp_state_scale = 1;
				}
			}
			else{
				if (stamp_state_scale != 0){
					anim_scale.EndScale = new Vector3(1.01f, 1.01f, 1.01f);
					// The idle pulse lasts 1.0 to 1.1 seconds, randomised per enemy.
					anim_scale.Duration = 0.9f + UnityEngine.Random.Range(0.1f, 0.2f);
					stamp_state_scale = 0;
				}
			}

		if (ConversationManager.ShowCD){
				cd_anim_scale.enabled = true;
			}
			else{
				cd_anim_scale.enabled = false;
			}
		}
	}
}
