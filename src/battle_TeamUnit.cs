/*
 * Drives one player team member in battle. init copies the unit's avatar and skill cooldown and
 * folds master and battle bonuses into base_AtkPoints. Each turn, PrepAttack is called per match
 * to build AttackValue, and DoAttack spends it by spawning attack effects, crediting experience
 * and zeroing the total; ResetAttack clears the chain. OnTurnUpdate counts the skill cooldown down
 * and raises the avatar when ready. ActivateSkill confirms with the player, then applies the skill
 * chosen by name, mostly by setting BattleManager skillActive fields or calling BattleManager and
 * BoardManager methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class battle_TeamUnit : MonoBehaviour
{
    public BattleManager BATTLEmanager;
    public BoardManager BOARDmanager;
    public UnitManager UNITmanager;
    public monsterUnit Unit;
    public Master master;
    public Image Avatar;
    public Text counterAttack;
    /// <summary>
    /// Turns left until the skill is ready. 0 or below means ready, and 0 is also used when the
    /// unit has no skill.
    /// </summary>
    public int SkillCooldown = 1;
    /// <summary>
    /// Set by PrepAttack once a match multiplier reaches 5. While set, DoAttack hits every living
    /// enemy instead of one target, until ResetAttack clears it.
    /// </summary>
    bool fullAttack = false;
    public float base_AtkPoints;   // has to stay same after every attack!
    /// <summary>
    /// Running damage total built up by PrepAttack and zeroed by DoAttack after a positive attack.
    /// </summary>
    public float AttackValue;
    /// <summary>
    /// Counts PrepAttack calls since the last ResetAttack.
    /// </summary>
    public int chains;
    /// <summary>
    /// Indexed by (int)Unit.Type, so it needs an entry for every gem type a unit can have.
    /// </summary>
    public GameObject[] attackEffect;
    ScaleTo anim_scale;
    Transform myTrans;
    /// <summary>
    /// Team position from init; DoAttack credits experience only for slots 0 to 5.
    /// </summary>
    int teamSlot;
    /// <summary>
    /// True while the skill is ready and the avatar sits raised by 5 units; Update drives the skill
    /// effect from it.
    /// </summary>
    bool SkillActive = false;
    public GameObject vfx_Skill;
    public bool initialized = false;

    void Start()
    {
        // ForceSkillCD, OnTurnUpdate and DoAttack move or spawn from this cached transform, so
        // they rely on Start having run.
        myTrans = transform;
    }

    /// <summary>
    /// Update reads anim_scale, which is fetched only at the end of this method.
    /// </summary>
    public void init(int ID)
    {
        teamSlot = ID;
        Avatar.sprite = Unit.GetMenuIcon();

        counterAttack.enabled = false;

        // A unit without a skill gets cooldown 0, which OnTurnUpdate skips, so only ForceSkillCD
        // can mark it ready.
        if(Unit.Skill != null)
            SkillCooldown = Unit.Skill.Cooldown;
        else
            SkillCooldown = 0;

        // Master auras change Unit.atk_points itself, so this call must come before base_AtkPoints
        // is read for the aura bonus to carry in.
        InitMastersSkills();

        // Battle bonuses stack by multiplication: atk 100 with a matching aura becomes 150, then
        // DragonRage gives 300, HumanWrath 450 and AncenstralFury 675.
        base_AtkPoints = Unit.atk_points;

        if (BATTLEmanager.skillActive_DragonRage)
            base_AtkPoints *= 2;

        // BeastMaster doubles the unit's own hit points rather than this script's attack.
        if (BATTLEmanager.skillActive_BeastMaster)
            Unit.hit_points *= 2;

        if (BATTLEmanager.skillActive_HumanWrath)
            base_AtkPoints *= 1.5f;

        if (BATTLEmanager.skillActive_AncenstralFury)
            base_AtkPoints *= 1.5f;

        initialized = true;

        anim_scale = GetComponent<ScaleTo>();
    }

    /// <summary>
    /// Matches the current master's skill string. An Aura raises Unit.atk_points by half for units
    /// of its gem type. A Shield sets BattleManager.self.skillActiveDamageRecieved when this unit
    /// has its type; it is only ever set true here, so one matching member is enough. Other strings
    /// change nothing.
    /// </summary>
    void InitMastersSkills()
    {
        switch (MastersManager.Instance.currentMaster.skill)
        {
            case "W-Aura":
                if (Unit.Type == gemType.water) Unit.atk_points *= 1.5f;
                break;

            case "F-Aura":
                if (Unit.Type == gemType.fire) Unit.atk_points *= 1.5f;
                break;

            case "D-Aura":
                if (Unit.Type == gemType.darkness) Unit.atk_points *= 1.5f;
                break;

            case "L-Aura":
                if (Unit.Type == gemType.light) Unit.atk_points *= 1.5f;
                break;

            case "E-Aura":
                if (Unit.Type == gemType.earth) Unit.atk_points *= 1.5f;
                break;
           
            case "W-Shield":
                if (Unit.Type == gemType.water) BattleManager.self.skillActiveDamageRecieved = true;
                break;

            case "F-Shield":
                if (Unit.Type == gemType.fire) BattleManager.self.skillActiveDamageRecieved = true;
                break;

            case "D-Shield":
                if (Unit.Type == gemType.darkness) BattleManager.self.skillActiveDamageRecieved = true;
                break;

            case "L-Shield":
                if (Unit.Type == gemType.light) BattleManager.self.skillActiveDamageRecieved = true;
                break;

            case "E-Shield":
                if (Unit.Type == gemType.earth) BattleManager.self.skillActiveDamageRecieved = true;
                break;

            default:
                break;
        }

    }

    /// <summary>
    /// The skill itself is applied later by WaitOnConfirm_Skill, after any confirmation.
    /// </summary>
    public void ActivateSkill()
    {
        ConversationManager.SkillReady = true;

        StartCoroutine(WaitOnConfirm_Skill());
    }

    /// <summary>
    /// Sets the cooldown directly; 0 or below readies the skill at once, raising the avatar as
    /// OnTurnUpdate does.
    /// </summary>
    public void ForceSkillCD(int cd)
    {
        SkillCooldown = cd;
        if (SkillCooldown <= 0)
        {
            myTrans.localPosition += new Vector3(0, 5, 0);
            SkillActive = true;
        }
    }

    IEnumerator WaitOnConfirm_Skill()
    {
        // After the tutorial the player must confirm. During the tutorial no popup is shown and
        // the skill always goes ahead.
        if(ConversationManager.TutorialCompleted)
            UNITmanager.MainMenu.uiPopup_Confirm.Show(DatabaseManager.GetPrefsPromp(3) , "Are you sure you want to use " + Unit.Name + "'s skill " + Unit.Skill.skill_name + " ?" , true , true);

        // Waits one frame at a time until the popup closes; ConfirmationChoice then holds the
        // answer.
        while (UNITmanager.MainMenu.uiPopup_Confirm.gameObject.activeSelf && ConversationManager.TutorialCompleted)
            yield return null;

        if (GlobalVals.ConfirmationChoice == 1 || !ConversationManager.TutorialCompleted)
        {
            ConversationManager.SkillUsed = true;

            // Restarts the cooldown and lowers the avatar by the 5 units it was raised when the
            // skill became ready.
            SkillCooldown = Unit.Skill.Cooldown;

            SkillActive = false;
            myTrans.localPosition -= new Vector3(0, 5, 0);

            GameManager.self.PlayAudio(6);

            // Dispatches on the skill name; a name with no branch gets only the cooldown reset
            // above. Break skills start a board coroutine for one gem type. Swap skills call
            // ChangeGems with the types in the order the name's letters list them, so HW-Swap
            // passes heart then water. Heal skills add 30, 50 or 80 percent of max health, so
            // Heal-1 with 1000 max adds 300.
            if (Unit.Skill.skill_name == "W-Break")
                StartCoroutine(BOARDmanager.BreakAttack(this, gemType.water));
            else if (Unit.Skill.skill_name == "F-Break")
                StartCoroutine(BOARDmanager.BreakAttack(this, gemType.fire));
            else if (Unit.Skill.skill_name == "D-Break")
                StartCoroutine(BOARDmanager.BreakAttack(this, gemType.darkness));
            else if (Unit.Skill.skill_name == "L-Break")
                StartCoroutine(BOARDmanager.BreakAttack(this, gemType.light));
            else if (Unit.Skill.skill_name == "E-Break")
                StartCoroutine(BOARDmanager.BreakAttack(this, gemType.earth));

            else if (Unit.Skill.skill_name == "HW-Swap")
                BOARDmanager.ChangeGems(gemType.heart, gemType.water);
            else if (Unit.Skill.skill_name == "HF-Swap")
                BOARDmanager.ChangeGems(gemType.heart, gemType.fire);
            else if (Unit.Skill.skill_name == "HD-Swap")
                BOARDmanager.ChangeGems(gemType.heart, gemType.darkness);
            else if (Unit.Skill.skill_name == "HL-Swap")
                BOARDmanager.ChangeGems(gemType.heart, gemType.light);
            else if (Unit.Skill.skill_name == "HE-Swap")
                BOARDmanager.ChangeGems(gemType.heart, gemType.earth);
            else if (Unit.Skill.skill_name == "EH-Swap")
                BOARDmanager.ChangeGems(gemType.earth, gemType.heart);
            else if (Unit.Skill.skill_name == "WH-Swap")
                BOARDmanager.ChangeGems(gemType.water, gemType.heart);
            else if (Unit.Skill.skill_name == "FH-Swap")
                BOARDmanager.ChangeGems(gemType.fire, gemType.heart);
            else if (Unit.Skill.skill_name == "DH-Swap")
                BOARDmanager.ChangeGems(gemType.darkness, gemType.heart);
            else if (Unit.Skill.skill_name == "LH-Swap")
                BOARDmanager.ChangeGems(gemType.light, gemType.heart);

            else if (Unit.Skill.skill_name == "Wave")
            {
                // These single hits use Unit.atk_points, not base_AtkPoints, so init's battle
                // bonuses do not apply but a master aura does: atk 100 deals 500.
                AttackValue = Unit.atk_points * 5;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Flame")
            {
                AttackValue = Unit.atk_points * 5;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Shade")
            {
                AttackValue = Unit.atk_points * 5;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Flare")
            {
                AttackValue = Unit.atk_points * 5;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Shockwave")
            {
                AttackValue = Unit.atk_points * 5;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Tsunami")
            {
                // The same single hit scaled by 20; atk 100 gives 2000.
                AttackValue = Unit.atk_points * 20;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Magma")
            {
                AttackValue = Unit.atk_points * 20;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Twilight")
            {
                AttackValue = Unit.atk_points * 20;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Sunbeam")
            {
                AttackValue = Unit.atk_points * 20;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Boulder")
            {
                AttackValue = Unit.atk_points * 20;
                DoAttack(BATTLEmanager.GetTarget(), 0);
            }
            else if (Unit.Skill.skill_name == "Freeze")
            {
                // Five separate hits of plain atk_points, a quarter second apart, rather than one
                // combined hit.
                StartCoroutine(DoMultipleAttacks(5));
            }
            else if (Unit.Skill.skill_name == "Torch")
            {
                StartCoroutine(DoMultipleAttacks(5));
            }
            else if (Unit.Skill.skill_name == "Shadow")
            {
                StartCoroutine(DoMultipleAttacks(5));
            }
            else if (Unit.Skill.skill_name == "Spark")
            {
                StartCoroutine(DoMultipleAttacks(5));
            }
            else if (Unit.Skill.skill_name == "Bloom")
            {
                StartCoroutine(DoMultipleAttacks(5));
            }
            else if (Unit.Skill.skill_name == "Glacial")
            {
                // Ten hits in the same way, so atk 100 sends 1000 in total.
                StartCoroutine(DoMultipleAttacks(10));
            }
            else if (Unit.Skill.skill_name == "Incinerate")
            {
                StartCoroutine(DoMultipleAttacks(10));
            }
            else if (Unit.Skill.skill_name == "Dusk")
            {
                StartCoroutine(DoMultipleAttacks(10));
            }
            else if (Unit.Skill.skill_name == "Lightning")
            {
                StartCoroutine(DoMultipleAttacks(10));
            }
            else if (Unit.Skill.skill_name == "Thorn")
            {
                StartCoroutine(DoMultipleAttacks(10));
            }

            else if (Unit.Skill.skill_name == "Shielded-1")
            {
                // These skills only store a count and a factor in BattleManager fields; no attack
                // is made here.
                BATTLEmanager.skillActive_RoyalGuard = 2;
                BATTLEmanager.skillActive_RoyalGuardMultiplayer = 0.25f;
            }
            else if (Unit.Skill.skill_name == "Shielded-2")
            {
                BATTLEmanager.skillActive_RoyalGuard = 3;
                BATTLEmanager.skillActive_RoyalGuardMultiplayer = 0.50f;
            }
            else if (Unit.Skill.skill_name == "Shielded-3")
            {
                BATTLEmanager.skillActive_RoyalGuard = 3;
                BATTLEmanager.skillActive_RoyalGuardMultiplayer = 0.75f;
            }

            else if (Unit.Skill.skill_name == "Parasite-1")
            {
                BATTLEmanager.skillActive_VengefulSpirit = 3;
                BATTLEmanager.skillActive_VengefulSpiritMultiplayer = 1.30f;
            }
            else if (Unit.Skill.skill_name == "Parasite-2")
            {
                BATTLEmanager.skillActive_VengefulSpirit = 3;
                BATTLEmanager.skillActive_VengefulSpiritMultiplayer = 1.50f;
            }
            else if (Unit.Skill.skill_name == "Parasite-3")
            {
                BATTLEmanager.skillActive_VengefulSpirit = 3;
                BATTLEmanager.skillActive_VengefulSpiritMultiplayer = 1.75f;
            }

            else if (Unit.Skill.skill_name == "Rage-1")
                AttackAll(2);
            else if (Unit.Skill.skill_name == "Rage-2")
                AttackAll(3);
            else if (Unit.Skill.skill_name == "Rage-3")
                AttackAll(6);

            else if (Unit.Skill.skill_name == "Leach-1")
            {
                BATTLEmanager.skillActive_VampireThirst = 2;
                BATTLEmanager.skillActive_VampireThirstMultiplayer = 0.15f;
            }
            else if (Unit.Skill.skill_name == "Leach-2")
            {
                BATTLEmanager.skillActive_VampireThirst = 3;
                BATTLEmanager.skillActive_VampireThirstMultiplayer = 0.20f;
            }
            else if (Unit.Skill.skill_name == "Leach-3")
            {
                BATTLEmanager.skillActive_VampireThirst = 3;
                BATTLEmanager.skillActive_VampireThirstMultiplayer = 0.25f;
            }

            else if (Unit.Skill.skill_name == "Cheat-1")
                BATTLEmanager.skillActive_Twilight = 5;
            else if (Unit.Skill.skill_name == "Cheat-2")
                BATTLEmanager.skillActive_Twilight = 8;
            else if (Unit.Skill.skill_name == "Cheat-3")
                BATTLEmanager.skillActive_Twilight = 14;

            else if (Unit.Skill.skill_name == "Venom-1")
            {
                BATTLEmanager.skillActive_PoisonousParasite = 2;
                BATTLEmanager.skillActive_PoisonousParasiteMultiplayer = 0.5f;
            }
            else if (Unit.Skill.skill_name == "Venom-2")
            {
                BATTLEmanager.skillActive_PoisonousParasite = 3;
                BATTLEmanager.skillActive_PoisonousParasiteMultiplayer = 0.75f;
            }
            else if (Unit.Skill.skill_name == "Venom-3")
            {
                BATTLEmanager.skillActive_PoisonousParasite = 5;
                BATTLEmanager.skillActive_PoisonousParasiteMultiplayer = 1f;
            }

            else if (Unit.Skill.skill_name == "Gloom")
            {
                // These hits pass effect variant 1 to attackEffect instead of 0; atk 100 gives
                // 1500.
                AttackValue = Unit.atk_points * 15;
                DoAttack(BATTLEmanager.GetTarget() , 1);
            }
            else if (Unit.Skill.skill_name == "Meteor")
            {
                AttackValue = Unit.atk_points * 15;
                DoAttack(BATTLEmanager.GetTarget(), 1);
            }
            else if (Unit.Skill.skill_name == "Iceberg")
            {
                AttackValue = Unit.atk_points * 15;
                DoAttack(BATTLEmanager.GetTarget(), 1);
            }
            else if (Unit.Skill.skill_name == "Earthquake")
            {
                AttackValue = Unit.atk_points * 15;
                DoAttack(BATTLEmanager.GetTarget(), 1);
            }
            else if (Unit.Skill.skill_name == "Starlight")
            {
                AttackValue = Unit.atk_points * 15;
                DoAttack(BATTLEmanager.GetTarget(), 1);
            }

            else if (Unit.Skill.skill_name == "Heal-1")
                BATTLEmanager.game_HealthBar.AddHealth(BATTLEmanager.game_HealthBar.game_maxHealth * 0.30f);
            else if (Unit.Skill.skill_name == "Heal-2")
                BATTLEmanager.game_HealthBar.AddHealth(BATTLEmanager.game_HealthBar.game_maxHealth * 0.50f);
            else if (Unit.Skill.skill_name == "Heal-3")
                BATTLEmanager.game_HealthBar.AddHealth(BATTLEmanager.game_HealthBar.game_maxHealth * 0.80f);

            else if (Unit.Skill.skill_name == "TimeFreeze-1")
                BATTLEmanager.ModifyEnemyCooldown(2);
            else if (Unit.Skill.skill_name == "TimeFreeze-2")
                BATTLEmanager.ModifyEnemyCooldown(3);
            else if (Unit.Skill.skill_name == "TimeFreeze-3")
                BATTLEmanager.ModifyEnemyCooldown(5);

            else if (Unit.Skill.skill_name == "Invulnerable-1")
                BATTLEmanager.skillActive_Invulnerability = 2;
            else if (Unit.Skill.skill_name == "Invulnerable-2")
                BATTLEmanager.skillActive_Invulnerability = 3;
            else if (Unit.Skill.skill_name == "Invulnerable-3")
                BATTLEmanager.skillActive_Invulnerability = 5;

            else if (Unit.Skill.skill_name == "Claw-1")
            {
                // Claw levels share a count of 5 and differ only in the factor: 8, 12 or 16. The
                // Death skills below store 8, 6 and 4 for levels 1 to 3.
                BATTLEmanager.skillActive_Claw = 5;
                BATTLEmanager.skillActive_ClawMultiplayer = 8;
            }
            else if (Unit.Skill.skill_name == "Claw-2")
            {
                BATTLEmanager.skillActive_Claw = 5;
                BATTLEmanager.skillActive_ClawMultiplayer = 12;
            }
            else if (Unit.Skill.skill_name == "Claw-3")
            {
                BATTLEmanager.skillActive_Claw = 5;
                BATTLEmanager.skillActive_ClawMultiplayer = 16;
            }

            else if (Unit.Skill.skill_name == "Death-1")
                BATTLEmanager.skillActive_Death = 8;
            else if (Unit.Skill.skill_name == "Death-2")
                BATTLEmanager.skillActive_Death = 6;
            else if (Unit.Skill.skill_name == "Death-3")
                BATTLEmanager.skillActive_Death = 4;
        }
    }

    /// <summary>
    /// Fetches the target once, so every hit goes to that enemy. AttackValue is set on each pass
    /// because DoAttack zeroes it after a positive hit.
    /// </summary>
    IEnumerator DoMultipleAttacks(int Count)
    {
        battle_EnemyUnit eUnit = BATTLEmanager.GetTarget();
        for (int i = 0; i < Count; i++)
        {
            AttackValue = Unit.atk_points;
            DoAttack(eUnit, 0);

            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Rage skills call this with 2, 3 or 6. AttackValue is recomputed for each enemy because
    /// DoAttack zeroes it after every attack; with atk 100, Rage-2 sends 300 at each enemy.
    /// </summary>
    void AttackAll(float multiplier)
    {
        foreach (battle_EnemyUnit enemie in BATTLEmanager.battle_CurrentEnemies)
        {
            AttackValue = Unit.atk_points * multiplier;
            DoAttack(enemie, 0);
        }
    }

    /// <summary>
    /// Launches one attack with the current AttackValue by handing the value to a spawned
    /// attackEffect, along with the target, this unit and the effect variant fx.
    /// </summary>
    public void DoAttack(battle_EnemyUnit eUnit , int fx)
    {
        GlobalVals.teamActiveAttacks++;

        GameManager.self.PlayAudio((int)Unit.Type);

        // A full attack ignores eUnit and spawns one effect for each enemy in battle_enemyUnits
        // with health above 0.
        if (fullAttack)
        {
            foreach (battle_EnemyUnit enemy in BATTLEmanager.battle_enemyUnits)
            {
                if (enemy.currentHealth <= 0)
                    continue;

                GameObject obj = Instantiate(attackEffect[(int)Unit.Type], myTrans.position, Quaternion.identity);
                obj.GetComponent<attackEffect>().init(enemy, this, AttackValue , fx);
            }
        }
        else
        {
            GameObject obj = Instantiate(attackEffect[(int)Unit.Type], myTrans.position, Quaternion.identity);
            obj.GetComponent<attackEffect>().init(eUnit, this, AttackValue , fx);
        }

		// Only a positive attack credits experience and is cleared; a zero value, as the tutorial
		// guard can set, leaves the counter as it is.
		if (AttackValue > 0f)
		{
			// Experience is a tenth of the target's PowerLevel, truncated, so PowerLevel 250 gives
			// 25. In a full attack it still uses eUnit.
			if (teamSlot <= 5 && eUnit != null)
				ms_Rewards.teamExpEarned[teamSlot] += (int)(eUnit.PowerLevel * 0.1f);

			counterAttack.enabled = false;
			// Zeroing here makes the next PrepAttack seed a fresh total from base_AtkPoints.
			AttackValue = 0;
		}
    }

    /// <summary>
    /// Clears the chain state, so the next PrepAttack starts from scratch and an earlier full
    /// attack no longer spreads.
    /// </summary>
    public void ResetAttack()
    {
        AttackValue = 0;
        fullAttack = false;
        chains = 0;

        counterAttack.enabled = false;
    }

    /// <summary>
    /// Adds one match to the pending attack. Multipliers of 3 or more have 3 taken off, so a 3 adds
    /// nothing beyond the seed, a 4 adds one step and a 5 adds two; values below 3 add their full
    /// value. Each step is 0.5625 of base_AtkPoints. With base 100, a first call with 4 seeds 100
    /// and adds 56.25, giving 156.25; a later 5 adds 112.5 and sets fullAttack.
    /// </summary>
    public void PrepAttack(float multiplier)
    {
        // The truncated multiplier is used only for the tutorial damage check below.
        int multi = (int)multiplier;
        chains++;

        float multi_skill = 1;
        float multi_player = multiplier;

        if (multiplier >= 3)
            multi_player -= 3;

        if (multiplier >= 5)
            fullAttack = true;

        // BattleCry triples only the seed, and only while team health is below 20 percent of max.
        if (BATTLEmanager.skillActive_BattleCry && BATTLEmanager.game_HealthBar.game_currentHealth < BATTLEmanager.game_HealthBar.game_maxHealth * 0.20)
            multi_skill *= 3f;

        if (AttackValue == 0)
            AttackValue = base_AtkPoints * multi_skill;

        AttackValue += multi_player * (base_AtkPoints * 0.5625f);

        // Range(0, 10) returns 0 to 9, so the crit lands 3 times in 10. It multiplies the running
        // total by 5 and then turns itself off.
        if (BATTLEmanager.skillActive_CriticalStrike)
        {
            if (UnityEngine.Random.Range(0, 10) < 3)
            {
                AttackValue *= 5;
                BATTLEmanager.skillActive_CriticalStrike = false;
            }
        }

        // The first current unit's skill boosts units of its affected type by 2.5 at evolve stage
        // 3, otherwise by 1.5. It multiplies the running total, so a second call in the same chain
        // multiplies the earlier amount again.
        if (UnitManager.units_Current[0].Skill != null && UnitManager.units_Current[0].Skill.TeamTypeAffected == Unit.Type)
        {
            if (Unit.evolveStage == 3)
                AttackValue *= 2.5f;
            else
                AttackValue *= 1.5f;
        }

        // During the tutorial, a disallowed match zeroes the whole total.
        if (!ConversationManager.TutorialCompleted)
        {
            if (ConversationManager.CanDoDamage(multi, Unit.Type) == false)
                AttackValue = 0;
        }

        counterAttack.enabled = true;
        // The counter shows the total truncated to an int.
        counterAttack.text = ((int)AttackValue).ToString();
    }

    /// <summary>
    /// Called once per turn: a cooldown of 3 readies the skill on the third call. At 0 or below it
    /// returns at once, so the avatar is raised only on the step that reaches 0.
    /// </summary>
    public void OnTurnUpdate()
    {
        if (SkillCooldown <= 0)
            return;

        SkillCooldown--;

        if (SkillCooldown <= 0)
        {
            myTrans.localPosition += new Vector3(0 , 5 , 0);
            SkillActive = true;
        }
    }

    /// <summary>
    /// Shows the skill effect and scale animation only while the skill is ready and the game is
    /// playing.
    /// </summary>
    void Update()
    {

        if (SkillActive && GlobalVals.currentGameState == GameState.Playing)
        {
            vfx_Skill.SetActive(true);
            anim_scale.enabled = true;
        }
        else
        {
            vfx_Skill.SetActive(false);
            anim_scale.enabled = false;
        }

        // Runs after the block above so that, during the tutorial with no skill ready,
        // ConversationManager.ShowUnits decides the animation instead.
        if (!ConversationManager.TutorialCompleted && anim_scale != null && !SkillActive)
        {
            if (ConversationManager.ShowUnits)
                anim_scale.enabled = true;
            else
                anim_scale.enabled = false;
        }

    }
}
