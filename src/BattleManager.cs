/*
 * Runs one mission of a gem-matching battle. Start loads the team, the mission data, the leader
 * skill flags, the optional ally and the pooled team health, then launches customUpdate.
 * customUpdate plays one wave per run: it resets state, shows the intro effects, fills up to five
 * enemy slots from the mission's battleFormat and polls every frame for defeat or a cleared wave.
 * It then starts a fresh copy of itself for the next wave or shows victory. Gem-break callbacks
 * send matches to team units by type name, or to the health bar. On defeat, CloseConfirm either
 * spends a diamond to refill health or returns to the main menu.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager : MonoBehaviour
{
	/// <summary>
	/// Reset to 30 by Start at the beginning of every mission.
	/// </summary>
	public static int CardFindChance;
	
	/// <summary>
	/// Cleared at the start of each wave; if it is true when the wave intro runs, customUpdate
	/// waits an extra 1.5 seconds before the banner.
	/// </summary>
	public static bool FoundUnit;
	
	/// <summary>
	/// Assigned in Awake, so it is set before any Start method runs.
	/// </summary>
	public static BattleManager self;
	
	public Image Background;
	
	public GameManager GAMEmanager;

	/// <summary>
	/// Indexed by team slot. Start activates each entry whose units_Current slot is non-null, and
	/// later loops skip entries that are not initialized.
	/// </summary>
	public battle_TeamUnit[] battle_teamUnits;
	
	/// <summary>
	/// Initialized with the index AvailableTeamUnits after that count has been raised for the ally.
	/// </summary>
	public battle_TeamUnit battle_Ally;

	public battle_HealthBar game_HealthBar;

	public ms_helper_Banner uiText_Battles;	
	
	public GameObject ui_BossWave;

	public Transform battle_background;
	
	/// <summary>
	/// Parsed from the mission's bossID strings; in the final wave, enemy slot i gets the unit
	/// whose unitID equals bossesID[i].
	/// </summary>
	private int[] bossesID;
	public int[] levelRange;

	/// <summary>
	/// Start sets this to 5 and adds one when an ally joins, so it is 5 or 6 during play; it bounds
	/// the team loops in customUpdate and attack_SetReady.
	/// </summary>
	public static int AvailableTeamUnits = 4;

	/// <summary>
	/// Enemy count for the current wave, parsed from battleFormat[game_currentBattle - 1].
	/// </summary>
	public static int currentEnemies;

	/// <summary>
	/// The game_total battles.
	/// </summary>
	public int game_totalBattles = 3;

	/// <summary>
	/// The game_current battle.
	/// </summary>
	public int game_currentBattle = 1;

	/// <summary>
	/// Taken from ms_BattleData.CurrentBattleData in Start; its battleFormat length decides how
	/// many waves the mission has.
	/// </summary>
	public battleData game_battleData;

	/// <summary>
	/// The battle_enemy units.
	/// </summary>
	public List<battle_EnemyUnit> battle_enemyUnits = new List<battle_EnemyUnit>();

	/// <summary>
	/// The potential enemies.
	/// </summary>
	public List<monsterUnit> PotentialEnemies = new List<monsterUnit>();  //The unit db that can show up on screen based on mission info

	float MaxMonsterScale = 668;
	
	/// <summary>
	/// The battle_current enemies.
	/// </summary>
	public List<battle_EnemyUnit> battle_CurrentEnemies = new List<battle_EnemyUnit>();

	public List<battle_EnemyUnit> battle_CurrentEnemiesToDeath = new List<battle_EnemyUnit>();

	/// <summary>
	/// Set by ChooseTarget; cleared when that enemy is destroyed or when the next wave starts.
	/// </summary>
	public battle_EnemyUnit CurrentTarget;

	public GameObject uiObj_GameState_Success;
	
	public GameObject uiObj_GameState_Failure;
	
	/// <summary>
	/// Made non-interactable with red text when the player has fewer than one diamond.
	/// </summary>
	public GameObject uiObj_GameState_Failure_YesButton;	
	
	/// <summary>
	/// While this panel is active, the defeat branch of customUpdate stays paused; ContinueBattle
	/// hides it to resume the wave.
	/// </summary>
	public GameObject uiObj_ContinueBattle;
	
	public Text UIL_MissionName;
	
	public Text UIL_CurrentBattle;
	
	public Text UIL_CurrentChapter;
	
	public Sprite[] icons_types;
	
	public Image masterPortret;

	/// <summary>
	/// Mission skills.
	/// </summary>
	
	public bool skillActive_CriticalStrike;
	public bool skillActive_ComboBoost;
	public bool skillActive_DragonRage;
	public bool skillActive_BeastMaster;
	public bool skillActive_HumanWrath;
	public bool skillActive_MindControl;
	public bool skillActive_LifeRestoration;
	public bool skillActive_AncenstralFury;
	public bool skillActive_FortitudeArmor;
	public bool skillActive_BattleCry;
	public bool skillActive_DiamondRush;
	
	//enemy
	public bool skillActiveDamageRecieved;
	public int skillActive_RoyalGuard;
	public int skillActive_VengefulSpirit;
	public int skillActive_VampireThirst;
	/// <summary>
	/// Update counts this down by Time.deltaTime while it is positive, so it holds the seconds
	/// remaining.
	/// </summary>
	public float skillActive_Twilight;
	public int skillActive_PoisonousParasite;
	public int skillActive_Invulnerability;
	public int skillActive_Claw;
	public int skillActive_Death;
	
	//values
	public float skillActive_ClawMultiplayer;
	public float skillActive_RoyalGuardMultiplayer;
	public float skillActive_VengefulSpiritMultiplayer;
	public float skillActive_TwilightMultiplayer;
	public float skillActive_PoisonousParasiteMultiplayer;
	public float skillActive_InvulnerabilityMultiplayer;
	public float skillActive_VampireThirstMultiplayer;

	/// <summary>
	/// SOUND
	/// </summary>
	
	public AudioSource music_player;
	
	public AudioClip musicStart;
	
	public AudioSource asource;
	
	/// <summary>
	/// Picked in Start by matching the mission's Bgm name; played again from the start by
	/// ContinueBattle.
	/// </summary>
	AudioClip musicBattle = null;
	
	
	/// <summary>
	/// Fog effect animator, so the begin of new battle was more amazing
	/// </summary>
	public Animator nextBattleEffectAnimator;

	public BossWaveEffects bossWaveEffect;
	
	/// <summary>
	/// False at the start of every wave and set to true once the wave number reaches
	/// game_totalBattles.
	/// </summary>
	public bool isBossWave;
	
	private void Awake()
	{
		self = this;
	}
	public HorizontalLayoutGroup enemyLayoutGroup;
	
	/// <summary>
	/// Set by the insufficient-diamonds confirm listener to end the wait in WaitOnDiamondProcess.
	/// </summary>
	private bool m_showBattle;
	
	
	
	// Use this for initialization
	IEnumerator Start()
	{
		// After the tutorial, inventory is hard-loaded behind a connecting screen, and the
		// coroutine waits one frame at a time until the inventory list has at least one unit.
		if (ConversationManager.TutorialCompleted) {
			ms_PageController.self.ShowConnectingScreen();
			UnitManager.Instance.LoadInventory(2);  //Hard load because we want to take ally too
			while (UnitManager.inventoryUnits.Count == 0) {
				yield return null;
			}
			GoogleAnalyticsV4.instance.LogEvent("Mission", "Started", ms_Missions.GetMissionChapterFormat(), 0);
		} else {
			//Normal load, dont want to hard load because it will wait for all the assets to load
			UnitManager.Instance.UpdateInventory();
		}
		
		// Maps saved team inventory IDs to unit objects; slots whose ID has no match, such as -1,
		// stay null.
		monsterUnit[] _current_Units = new monsterUnit[5];
		for (int i = 0; i < UnitManager.SaveData_CurrentTeam.Length; i++) {
			_current_Units[i] = UnitManager.inventoryUnits.Find(unit => unit.inventoryID == UnitManager.SaveData_CurrentTeam[i]);
		}
		
		// With no leader, the first inventory unit becomes the leader. Example: if that unit
		// already sits in slot 3, slot 3 is set to null and -1 so it is not fielded twice; IndexOf
		// returns -1 when it is absent, and the slot > 0 check skips the clearing.
		if (_current_Units[0] == null) {
			int slot = Array.IndexOf(_current_Units, UnitManager.inventoryUnits[0]);
			if (slot > 0) {
				UnitManager.units_Current[slot] = null;
				UnitManager.SaveData_CurrentTeam[slot] = -1;
			}
			// Resolves the skill through the unit's template: AllUnits by unitID gives a skill
			// name, which is then matched in AllSkills.
			UnitManager.inventoryUnits[0].Skill = UnitManager.Instance.AllSkills.Find(x => x.skill_name == UnitManager.Instance.AllUnits.Find(y => y.unitID == UnitManager.inventoryUnits[0].unitID).Skill.skill_name);
			UnitManager.units_Current[0] = UnitManager.inventoryUnits[0];
			UnitManager.SaveData_CurrentTeam[0] = UnitManager.inventoryUnits[0].inventoryID;
		}
		
		UnitManager.Instance.UpdateInventory();
		
		CardFindChance = 30;
		
		asource.PlayOneShot(musicStart, 1.0f);
		
		PotentialEnemies = UnitManager.Instance.PotentialEnemies;

		// Only one flag can be switched on, by an exact, case-sensitive name match; any other name
		// leaves all of the flags reset here off.
		string LeaderSkillName = MastersManager.Instance.currentMaster.MSkill.skill_name;
		
		skillActive_CriticalStrike = false;
		skillActive_ComboBoost = false;
		skillActive_MindControl = false;
		skillActive_LifeRestoration = false;
		skillActive_AncenstralFury = false;
		skillActive_FortitudeArmor = false;
		skillActive_BattleCry = false;
		skillActive_DiamondRush = false;
		
		if (LeaderSkillName == "Lucky") {
			skillActive_CriticalStrike = true;
		} else if (LeaderSkillName == "Combo") {
			skillActive_ComboBoost = true;
		} else if (LeaderSkillName == "Psychic") {
			skillActive_MindControl = true;
		} else if (LeaderSkillName == "Healthy") {
			skillActive_LifeRestoration = true;
		} else if (LeaderSkillName == "Offensive") {
			skillActive_AncenstralFury = true;
		} else if (LeaderSkillName == "Defensive") {
			skillActive_FortitudeArmor = true;
		} else if (LeaderSkillName == "Brave") {
			skillActive_BattleCry = true;
		} else if (LeaderSkillName == "Broker") {
			skillActive_DiamondRush = true;
		}
		
		yield return new WaitForEndOfFrame();
		
		ms_Rewards.MissionName  = ms_BattleData.CurrentBattleData.battleName;
		
		//Misssion BattleData
		game_battleData = ms_BattleData.CurrentBattleData;
		// Example: a battleFormat with three entries gives three waves, and the third one is the
		// boss wave.
		game_totalBattles = game_battleData.battleFormat.Length;
		
		//load background
		Background.sprite = LoadAssetBundles.Instance.GetIconFromBundles(game_battleData.Background);
		// The sprite lookup may still be searching the bundles, so Start waits for it to finish
		// and asks again if the first result was null.
		while (LoadAssetBundles.Instance.isSearchingSprites) {
			yield return null;
		}
		
		if (Background.sprite == null) {
			Background.sprite = LoadAssetBundles.Instance.GetIconFromBundles(game_battleData.Background);
		}
		
		//Select battle music
		musicBattle = ms_BattleData.Instance.MissionBgm.Find (item => item.name == game_battleData.Bgm);
		gemType[] StrongWeak = new gemType[2];
		
		// Enum.Parse throws if the mission's type names are not gemType member names.
		StrongWeak[0] = (gemType)Enum.Parse (typeof(gemType), game_battleData.TypeStrongWeak[0]);
		StrongWeak[1] = (gemType)Enum.Parse (typeof(gemType), game_battleData.TypeStrongWeak[1]);

		//seeds the potential enemies, should happen only for the first missions
		if (!ConversationManager.TutorialCompleted) {
			//Do some pre-fillering
			foreach (monsterUnit unit in GAMEmanager.UNITmanager.AllUnits) {
				// Adds units of either mission type whose inclusive encounterLevel range holds the
				// missionID. Example: range {2,5} and missionID 3 adds the unit. PotentialEnemies
				// refers to the same list as UnitManager's, so the additions go into that list.
				if (unit.encounterLevel != null)  //Not all the monster have an encounter level
				{
					if (unit.Type == StrongWeak[0] || unit.Type == StrongWeak[1]) {
						if (game_battleData.missionID >= unit.encounterLevel[0] && game_battleData.missionID <= unit.encounterLevel[1]) {
							PotentialEnemies.Add(unit);
						}
						
					}
				}
			}
		}
		
		//Generate the users teams
		float totalHealth = 0;
		// Pooled health is the sum of hit_points over the occupied team slots; battle_teamUnits
		// needs at least as many entries as units_Current.
		for (int i = 0; i < UnitManager.units_Current.Length; i++) {
			if (UnitManager.units_Current[i] != null) {
				battle_teamUnits[i].gameObject.SetActive(true);
				battle_teamUnits[i].Unit = UnitManager.units_Current[i];
				battle_teamUnits[i].BOARDmanager = GAMEmanager.BOARDmanager;
				battle_teamUnits[i].UNITmanager = GAMEmanager.UNITmanager;
				battle_teamUnits[i].BATTLEmanager = this;
				battle_teamUnits[i].init(i);
				totalHealth += battle_teamUnits[i].Unit.hit_points;
			} else {
				battle_teamUnits[i].gameObject.SetActive(false);
			}
		}

		//the 5 monsters in the battle team
		AvailableTeamUnits = 5;
		
		//Generate the Ally+Player
		if (DatabaseManager.UserAuthenticated && ConversationManager.TutorialCompleted) {
			AvailableTeamUnits ++;//if the player has 6 teams
			battle_Ally.gameObject.SetActive(true);
			int leaderId = 0;
			ms_Allies.CurrentAlly.GetProperty("Leader", out leaderId);
			
			battle_Ally.master = MastersManager.Instance.MastersDataBase.Find(x=>x.iD==leaderId);
			
			int ally_unitID = -1;
			ms_Allies.CurrentAlly.GetProperty("FirstTeamMonster",out ally_unitID);
			monsterUnit ally_Unit_Reference = UnitManager.Instance.AllUnits.Find (_unit => _unit.unitID==ally_unitID);
			
			// When no unit matches the ally's FirstTeamMonster ID, a random unit is used;
			// Random.Range with int bounds excludes the upper bound.
			if (ally_Unit_Reference == null) {
				ally_Unit_Reference = UnitManager.Instance.AllUnits[UnityEngine.Random.Range(0, UnitManager.Instance.AllUnits.Count)];
			}
			//Make a copy of the monster data, change it and put in the Battle_Ally
			battle_Ally.Unit = new monsterUnit();
			// A fresh monsterUnit receives the copied fields, so the bonus added below changes
			// only the ally. Attack gains both the ally master's and the player's master's
			// atk_bonus, but only when the ally master was found.
			battle_Ally.Unit.Name = ally_Unit_Reference.Name;
			battle_Ally.Unit.portrait_name = ally_Unit_Reference.portrait_name;
			battle_Ally.Unit.Type = ally_Unit_Reference.Type;
			battle_Ally.Unit.Class = ally_Unit_Reference.Class;
			battle_Ally.Unit.Skill = ally_Unit_Reference.Skill;
			battle_Ally.Unit.attackRate = ally_Unit_Reference.attackRate;
			battle_Ally.Unit.atk_points = ally_Unit_Reference.atk_points;
			battle_Ally.Unit.hit_points = ally_Unit_Reference.hit_points;
			//1. Change monster stats by master stats boost + battle_boost
			if (battle_Ally.master != null ) {
				battle_Ally.Unit.atk_points += (battle_Ally.master.atk_bonus + MastersManager.Instance.currentMaster.atk_bonus);
			}
			
			battle_Ally.BOARDmanager = GAMEmanager.BOARDmanager;
			battle_Ally.UNITmanager = GAMEmanager.UNITmanager;
			battle_Ally.BATTLEmanager = this;
			battle_Ally.init(AvailableTeamUnits);
			// The ally's hit points and the player's master hit_bonus always count; the ally
			// master's hit_bonus is added only when that master exists.
			totalHealth += battle_Ally.Unit.hit_points + MastersManager.Instance.currentMaster.hit_bonus;
			if (battle_Ally.master != null ) {
				totalHealth += battle_Ally.master.hit_bonus;
			}
			
			battle_Ally.gameObject.SetActive(true);
		}

		if (!ConversationManager.TutorialCompleted && ConversationManager.TutAlly != null) {
			AvailableTeamUnits ++;//if the player has 6 teams

			battle_Ally.gameObject.SetActive(true);
			int ally_unitID = ConversationManager.TutAlly.unitID;
			
			monsterUnit ally_Unit_Reference = UnitManager.Instance.AllUnits.Find (_unit => _unit.unitID==ally_unitID);

			//Make a copy of the monster data, change it and put in the Battle_Ally
			battle_Ally.Unit = new monsterUnit();
			battle_Ally.Unit.Name = ally_Unit_Reference.Name;
			battle_Ally.Unit.portrait_name = ally_Unit_Reference.portrait_name;
			battle_Ally.Unit.Type = ally_Unit_Reference.Type;
			battle_Ally.Unit.Class = ally_Unit_Reference.Class;
			battle_Ally.Unit.Skill = ally_Unit_Reference.Skill;
			battle_Ally.Unit.attackRate = ally_Unit_Reference.attackRate;
			// In the tutorial, attack gains only TutMaster's atk_bonus, while health below adds
			// both TutMaster's and the current master's hit_bonus.
			battle_Ally.Unit.atk_points = ally_Unit_Reference.atk_points + ConversationManager.TutMaster.atk_bonus;
			battle_Ally.Unit.hit_points = ally_Unit_Reference.hit_points;
			
			battle_Ally.BOARDmanager = GAMEmanager.BOARDmanager;
			battle_Ally.UNITmanager = GAMEmanager.UNITmanager;
			battle_Ally.BATTLEmanager = this;
			battle_Ally.init(AvailableTeamUnits);
			totalHealth += battle_Ally.Unit.hit_points + ConversationManager.TutMaster.hit_bonus + MastersManager.Instance.currentMaster.hit_bonus;
			
			battle_Ally.gameObject.SetActive(true);
		}
		
		//generate list of bosses
		bossesID = GlobalVals.stringArrToIntArr(game_battleData.bossID);
		levelRange = GlobalVals.stringArrToIntArr(game_battleData.levelRange);
		//2. Change monster stats by master stats boost + battle_boost
		if (skillActive_FortitudeArmor) 
		{
			// Example: a pooled 1000 becomes 1200 under the Defensive leader skill.
			totalHealth = totalHealth * 1.2f;
		}
		
		if (!ConversationManager.TutorialCompleted) {
			// Tutorial floor, applied after the Fortitude boost: for example, 350 becomes 3000,
			// while 450 stays 450.
			if (totalHealth < 400) {
				totalHealth = 3000;
			}
		}
		
		game_HealthBar.BATTLEmanager = this;
		// The health bar is initialized before customUpdate starts, because the wave loop reads
		// its current health.
		game_HealthBar.init(totalHealth);
		StartCoroutine(customUpdate());
		
		
		//prepare the audiosource
		music_player.clip = musicBattle;
		// Starts the battle music at volume 0 and fades it in.
		StartCoroutine(music_player_play());
		
		ms_Rewards.foundUnits.Clear();
		
		ms_PageController.self.HideConnectingScreen();
		uiScript_LoadScreen.self.Hide();
	}
	
	IEnumerator music_player_play()
	{
		// Raises the volume toward ms_Settings.vol_music by up to Time.deltaTime per frame, which
		// is one unit per second. MoveTowards lands exactly on the target, so the loop ends.
		music_player.volume = 0;
		music_player.Play();
		while(music_player.volume != ms_Settings.vol_music)
		{
			music_player.volume = Mathf.MoveTowards(music_player.volume, ms_Settings.vol_music, Time.deltaTime);
			yield return null;
		}
	}
	
	/// <summary>
	/// Also plays sound 12 and, during the tutorial, flags that a target was picked.
	/// </summary>
	public void ChooseTarget(battle_EnemyUnit unit)
	{
		CurrentTarget = unit;
		GameManager.self.PlayAudio(12);
		if (!ConversationManager.TutorialCompleted) {
			ConversationManager.TargetSelected = true;
		}
	}
	
	/// <summary>
	/// Returns the chosen target if there is one, otherwise the first enemy in
	/// battle_CurrentEnemies with health above zero, or null when none is alive.
	/// </summary>
	public battle_EnemyUnit GetTarget()
	{
		battle_EnemyUnit target = null;
		
		if (CurrentTarget != null) {
			target = CurrentTarget;
		} else {
			for (int i = 0; i < battle_CurrentEnemies.Count; i++) {
				if (battle_CurrentEnemies[i].currentHealth > 0) {
					target = battle_CurrentEnemies[i];
					break;
				}
				
			}
		}
		
		return target;
	}
	
	/// <summary>
	/// Clears the chosen target only when it is this enemy, then drops the enemy from the living
	/// list.
	/// </summary>
	public void OnEnemyDestroyed(battle_EnemyUnit enemyUnit)
	{
		if (CurrentTarget == enemyUnit) {
			CurrentTarget = null;
		}
		
		battle_CurrentEnemies.Remove(enemyUnit);
	}

	/// <summary>
	/// Modifies the enemy cooldown.
	/// </summary>
	public void ModifyEnemyCooldown(int Count)
	{
		// Adds Count to the MovesTillAttack counter of each enemy with health above zero; dead
		// enemies are left unchanged.
		foreach (battle_EnemyUnit enemyUnit in battle_CurrentEnemies) {
			if (enemyUnit.currentHealth > 0) {
				enemyUnit.MovesTillAttack += Count;
			}
		}
	}

	/// <summary>
	/// Each run handles one wave: reset, intro effects, enemy spawn, a layout pass, then a
	/// per-frame loop that ends on a cleared wave. Defeat only pauses this loop.
	/// </summary>
	IEnumerator customUpdate()
	{
		
		GAMEmanager.Overly_BoardFader.Show();
		
		GAMEmanager.BOARDmanager.HideBoardBy(true);
		GAMEmanager.BOARDmanager.BlockHideButton(true);
		isBossWave = false;
		FoundUnit = false;
		BoardManager.comboCount = 0;
		GAMEmanager.CloseUnitViewing();
		
		// Clears the global active-attack count and each initialized team unit's pending attack
		// before the wave.
		GlobalVals.teamActiveAttacks = 0;
		for (int i = 0; i < AvailableTeamUnits; i++) {
			if (battle_teamUnits[i].initialized) {
				battle_teamUnits[i].ResetAttack();
			}
		}
		
		UIL_CurrentChapter.text = game_battleData.ChapterName;
		UIL_MissionName.text = game_battleData.battleName;
		// Example: the second of three waves reads "BATTLE 2/3".
		UIL_CurrentBattle.text = "BATTLE " + game_currentBattle + "/" + game_totalBattles;
		
		//if not the first battle slide the new battle
		
		yield return new WaitForSeconds(0.5f);
		
		//This only works for Tutorial conversations
		while (!ConversationManager.TutorialCompleted && ConversationManager.PauseBattle) {
			yield return null;
		}

		// The fog transition runs only from the second wave on; the boss-wave effect is added when
		// this wave is the last.
		if (game_currentBattle > 1) {
			nextBattleEffectAnimator.Play("NextBattleFogEffect");
			if (game_currentBattle >= game_totalBattles) {
				bossWaveEffect.Show();
			}
			
			yield return new WaitForSeconds(1.4f);
			
			if (game_currentBattle >= game_totalBattles) {
				bossWaveEffect.TryFade();
			}
			
			yield return new WaitForSeconds(0.3f);
			if (game_currentBattle >= game_totalBattles) {
				battle_background.GetComponent<ScaleEffectBackground>().ShowEffect();
				bossWaveEffect.Hide();
				bossWaveEffect.TryFade();
				yield return new WaitForSeconds(0.5f);
				bossWaveEffect.TryFade();
			}
		}
		
		if (FoundUnit) {
			yield return new WaitForSeconds(1.5f);
		}
		// Non-final waves show the banner, and the last one is flagged as the boss wave.
		if (game_currentBattle < game_totalBattles) {
			uiText_Battles.init("Battle " + game_currentBattle + "/" + game_totalBattles);
		} else {
			isBossWave = true;
		}
		
		//Check if should show tutorial
		if (ConversationManager.CanRunTutorial(1)) {
			ConversationManager.Initializetutorial(1);
		}
		
		//Power method
		currentEnemies = int.Parse(game_battleData.battleFormat[game_currentBattle - 1]);
		
		//For controlling the size of the enemies.
		float avg = 0;
		float Size = 0;
		for (int i = 1; i < currentEnemies + 1; i++) {
			avg += i;
		}
		
		Size = MaxMonsterScale / avg * currentEnemies;
		if (Size < 450) {
			Size = 450;
		}

		// Five enemy slots exist; the first currentEnemies are filled and the rest hidden. Normal
		// waves draw from PotentialEnemies at random with repeats, so that list must not be empty.
		// The boss wave needs a bossesID entry for every filled slot.
		for (int i = 0; i < 5; i++) {
			if (i < currentEnemies) {
				
				battle_enemyUnits[i].gameObject.SetActive(true);
				battle_enemyUnits[i].UNITmanager = GAMEmanager.UNITmanager;
				battle_enemyUnits[i].BATTLEmanager = this;
				// Adds a LayoutElement if the enemy has none, before the layout group is switched
				// on.
				if (battle_enemyUnits[i].gameObject.GetComponent<LayoutElement>() == null) {
					battle_enemyUnits[i].gameObject.AddComponent<LayoutElement>();
				}
				
				if (game_currentBattle < game_totalBattles) {
					battle_enemyUnits[i].init(PotentialEnemies[UnityEngine.Random.Range(0, PotentialEnemies.Count)]);
				} else {
						battle_enemyUnits[i].init( UnitManager.Instance.AllUnits.Find (unit => unit.unitID == bossesID[i]));
				}
				battle_CurrentEnemies.Add(battle_enemyUnits[i]);
			} else {
				battle_enemyUnits[i].gameObject.SetActive(false);
			}
		}
		
		
		//Re-arrange monster layout
		Debug.Log("ENABLING LAYOUT");
		yield return new WaitForSeconds(0.5f);
		
		// The layout group is switched on only briefly, from here until the disable below, so it
		// arranges the newly activated enemies once and then stops positioning them.
		enemyLayoutGroup.enabled = true;

		// The board stays covered during a tutorial conversation.
		if (ConversationManager.TutorialCompleted || (!ConversationManager.TutorialCompleted && !ConversationManager.IsTalking)) {
			GAMEmanager.Overly_BoardFader.Hide();
			GAMEmanager.BOARDmanager.BlockHideButton(false);
		}
		
		if (!ConversationManager.TutorialCompleted) {
			ConversationManager.CurrentBattle = game_currentBattle;
		}
		yield return new WaitForSeconds(0.1f);
		yield return new WaitForEndOfFrame();
		enemyLayoutGroup.enabled = false;
		Debug.Log("DISABLED LAYOUT");
		
		yield return new WaitForSeconds(3);
		// Each frame, health at or below zero starts the defeat sequence, which waits until the
		// continue panel closes. Otherwise the wave ends once all five enemy objects are inactive
		// in the hierarchy.
		while (true) {
			//if monster is dead of user is dead, break
			if (game_HealthBar.game_currentHealth <= 0) {
				//PlayerDied
				
				GAMEmanager.CloseUnitViewing();
				music_player.Stop();
				
				GAMEmanager.Overly_BoardFader.Show();
				GAMEmanager.BOARDmanager.HideBoardBy(true);
				GAMEmanager.BOARDmanager.BlockHideButton(true);
				
				GlobalVals.currentGameState = GameState.Failure;

				yield return new WaitForSeconds(1.0f);
				// Reviving costs one diamond, so the Yes button is disabled and tinted red when
				// none are available.
				if (GlobalVals.Diamonds < 1) {
					uiObj_GameState_Failure_YesButton.GetComponent<Button>().interactable = false;
					Text[] YesTexts = uiObj_GameState_Failure_YesButton.GetComponentsInChildren<Text>();
					foreach (Text yTex in YesTexts) {
						yTex.color = Color.red;
					}
				} else {
					uiObj_GameState_Failure_YesButton.GetComponent<Button>().interactable = true;
					Text[] YesTexts = uiObj_GameState_Failure_YesButton.GetComponentsInChildren<Text>();
					foreach (Text yTex in YesTexts) {
						yTex.color = Color.white;
					}		
				}
				
				uiObj_GameState_Failure.SetActive(true);
				yield return new WaitForSeconds(1.5f);
				
				GAMEmanager.Overly_BoardFader.Hide();
				
				uiObj_ContinueBattle.SetActive(true);
				GoogleAnalyticsV4.instance.LogEvent("Mission", "Failed", ms_Missions.GetMissionChapterFormat(), 0);
				// Waits until ContinueBattle hides the panel; health is then full, so the next
				// pass goes back to checking the enemies.
				while (uiObj_ContinueBattle.activeSelf) {
					yield return null;
				}
			} else {
				//Check if all monsters are dead
				if (battle_enemyUnits.FindAll(x => x.gameObject.activeInHierarchy == false).Count == 5) {
					break;
				}
			}
			yield return null;
		}
		
		GAMEmanager.Overly_BoardFader.Show();
		
		yield return new WaitForSeconds(1.5f);
			
		// Another wave remains, so the living list and target are cleared and a new run of this
		// coroutine starts, while this run simply ends.
		if (game_currentBattle < game_totalBattles) {
			//Repeat
			game_currentBattle += 1;
			battle_CurrentEnemies.Clear();
			CurrentTarget = null;
			StartCoroutine(customUpdate());
		} else {
			//finish level
			
			//A battle's over so we can stop this coroutine for now
			game_currentBattle = game_totalBattles+1;
			
			music_player.Stop();
			
			GAMEmanager.CloseUnitViewing();

			
			// During the tutorial, the victory screen waits until the conversation allows it.
			while (!ConversationManager.TutorialCompleted && !ConversationManager.AllowVictoryScreen) {
				yield return null;
			} 
			
			GAMEmanager.BOARDmanager.HideBoardBy(true);
			GAMEmanager.BOARDmanager.BlockHideButton(true);

			bool isCompleted = false;
			if (GlobalVals.currentMissionType == Enums.MissionType.MAIN) {
				isCompleted = ms_BattleData.AllMainMissions.Find (x => x.chapterId == GlobalVals.game_current_chapter && x.missionId == GlobalVals.game_current_mission).isComplete;
				
				// Diamond Rush adds one diamond to the rewards only on the first completion of a
				// main or side mission.
				if (skillActive_DiamondRush && !isCompleted) {
					ms_Rewards.Diamonds++;
				}
			} else if (GlobalVals.currentMissionType == Enums.MissionType.SIDE) {
				isCompleted = ms_BattleData.AllSideMissions.Find (x => x.chapterId == GlobalVals.game_current_chapter && x.missionId == GlobalVals.game_current_mission).isComplete;

				if (skillActive_DiamondRush && !isCompleted) {
					ms_Rewards.Diamonds++;
				}
			}

			ms_Rewards.ShowRewards = true;
			GlobalVals.currentGameState = GameState.Success;
			uiObj_GameState_Success.SetActive(true);
			
			masterPortret.sprite = MastersManager.Instance.currentMaster.MenuIcon;
			// The success screen stays for five seconds before the main menu loads.
			yield return new WaitForSeconds(5.0f);
			GAMEmanager.LoadMainMenu();
		}
	}
	
	/// <summary>
	/// Prepares the attack of every team unit of the given gem type.
	/// </summary>
	private void attack_SetReady(string s, float count)
	{
		for (int i = 0; i < AvailableTeamUnits; i++) {
			if (battle_teamUnits[i].initialized) {
				// Compares the enum's ToString with the given lowercase name, so the match is
				// exact and case-sensitive.
				if (battle_teamUnits[i].Unit.Type.ToString () == s) {
					battle_teamUnits[i].PrepAttack(count);
				}
			}
		}
	}
	
	/// <summary>
	/// Ons the gem break_water.
	/// </summary>
	public void OnGemBreak_water(float count)
	{
		attack_SetReady("water", count);
	}
	
	/// <summary>
	/// Ons the gem break_earth.
	/// </summary>
	public void OnGemBreak_earth(float count)
	{
		attack_SetReady("earth", count);
	}
	
	/// <summary>
	/// Ons the gem break_darkness.
	/// </summary>
	public void OnGemBreak_darkness(float count)
	{
		attack_SetReady("darkness", count);
	}
	
	/// <summary>
	/// Ons the gem break_fire.
	/// </summary>
	public void OnGemBreak_fire(float count)
	{
		attack_SetReady("fire", count);
	}
	
	/// <summary>
	/// Ons the gem break_light.
	/// </summary>
	public void OnGemBreak_light(float count)
	{
		attack_SetReady("light", count);
	}
	
	public void OnGemBreak_heart(float count)
	{
		// Heart gems restore the shared health bar instead of readying team attacks.
		game_HealthBar.PrepRecover(count);
	}
	
	private void Update() {
		if (skillActive_Twilight > 0) {
			skillActive_Twilight -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Opens the insufficient-diamonds prompt with a listener that sets m_showBattle. It waits
	/// until that happens or the continue panel is hidden, then revives if at least one diamond is
	/// now held, or else loads the main menu.
	/// </summary>
	private IEnumerator WaitOnDiamondProcess()
	{
		m_showBattle = false;
		
		UnityEngine.Events.UnityEvent waitForConfirm = new UnityEngine.Events.UnityEvent();
		waitForConfirm.AddListener(
			delegate {
				m_showBattle = true;
			}
		);
		
		menScript_mainMenu.self.OnInsufficientDiamonds(waitForConfirm);
		
		while (!m_showBattle && uiObj_ContinueBattle.activeSelf) {
			yield return null;
		}
		
		if (GlobalVals.Diamonds >= 1) {
			ContinueBattle();
		} else {
			GAMEmanager.LoadMainMenu();
		}
	}
	
	private void ContinueBattle()
	{
		// Spends one diamond and saves the profile, then refills health and sets the bar fill and
		// text to match. Hiding the panels releases the defeat wait in customUpdate.
		GlobalVals.Diamonds--;
		GoogleAnalyticsV4.instance.LogEvent("Diamonds", "Spent", "Gameover Revived", 1);
		DatabaseManager.self.UpdateUserProfile();
		game_HealthBar.game_currentHealth = game_HealthBar.game_maxHealth;
		game_HealthBar.ActualForeground.fillAmount = game_HealthBar.game_currentHealth / game_HealthBar.game_maxHealth;
		game_HealthBar.counter_CurrentHealth.text = game_HealthBar.game_currentHealth.ToString();
		uiObj_GameState_Failure.SetActive(false);
		uiObj_ContinueBattle.SetActive(false);
		GlobalVals.currentGameState = GameState.Playing;
		music_player.clip = musicBattle;
		music_player.Play();
		GAMEmanager.BOARDmanager.BlockHideButton(false);
	}
	
	public void CloseConfirm(int choice)
	{
		// A choice of 1 means yes; every other value loads the main menu.
		if (choice == 1)//Yes
		{
			if (GlobalVals.Diamonds >= 1) {
				ContinueBattle();
			} else {
				StopCoroutine("WaitOnDiamondProcess");
				StartCoroutine(WaitOnDiamondProcess());
			}
			
		} else {
			GAMEmanager.LoadMainMenu();
		}
	}
}
