using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The battle and the skills used in it, and the rules they rest on.</summary>
    public class BattleTests
    {
        // Waves from battleFormat (1|2|1, the boss last), victory, back to the menu with the rewards pending.
        [Fact]
        public void ABattleIsPlayedWaveByWaveToTheVictory() => Sandbox.Run(Victory);

        static void Victory()
        {
            // A fixed seed makes the run's random draws repeat, so the asserts below see the same
            // battle every time.
            Random.InitState(6);
            // Veteran with no diamonds; the team is units 1, 6, 11, 16 and 21.
            string folder = Play.Veteran(100, 0, 1, 6, 11, 16, 21);
            User save = new User();
            save.Load(DatabaseManager.m_saveFileName);
            // The save is edited and written before Play.Start, so the game starts from the
            // changed units.
            foreach (Inventory unit in save.InventoryList)
                unit.AddProperty("hit_points", 150);
            save.Save(DatabaseManager.m_saveFileName);
            Play.Start(folder);
            Play.StartMission(1, 0);
            BattleManager battle = BattleManager.self;
            Assert.All(Gems(), gem => Assert.NotNull(gem));
            // The board must open without a ready-made chain.
            Assert.False(BoardManager.self.FindChain());

            var waves = new Dictionary<int, string>();
            // Keyed by wave number, so every turn of the same wave overwrites that wave's entry; a
            // victory ends the loop.
            while (GlobalVals.currentGameState != GameState.Success)
            {
                waves[battle.game_currentBattle] = battle.isBossWave + ":" + string.Join(",", battle.battle_CurrentEnemies.Select(e => e.Unit.unitID));
                NextTurn();
            }
            Assert.Equal(3, waves.Count);
            // The patterns check the counts from battleFormat 1|2|1: one enemy, then two, then
            // unit 2 alone as the boss.
            Assert.Matches("^False:(1|4|16|19)$", waves[1]);
            Assert.Matches("^False:(1|4|16|19),(1|4|16|19)$", waves[2]);
            Assert.Equal("True:2", waves[3]);
            battle_EnemyUnit boss = battle.battle_CurrentEnemies.Single();
            // Boss health is hit_points x 2 x Level x 2: 100 hit points at level 3 give 1200.
            Assert.Equal(boss.Unit.hit_points * 2f * boss.Unit.Level * 2, boss.startingHealth);
            Assert.True(battle.uiObj_GameState_Success.activeInHierarchy);
            Assert.True(ms_Rewards.CoinsFound > 0 && ms_Rewards.ExpEarned > 0);

            // Back on the summary page the rewards are still pending, so the coins stay at the 100
            // given to Play.Veteran.
            Play.Until(() => SceneManager.GetActiveScene().name == "MainMenu" && ms_PageController.self.uiMenu_Summary.activeInHierarchy, "the rewards");
            Assert.Equal(100, GlobalVals.CoinsFound);
            Play.NoErrors();
        }

        // An empty bar; continue for a diamond, then without diamonds the buy-diamonds popup, closed: the menu.
        [Fact]
        public void ADefeatIsContinuedForADiamondOrEndsWithoutOne() => Sandbox.Run(Defeat);

        static void Defeat()
        {
            BattleManager battle = Battle(3, 1, 0, 1, 6);
            battle_HealthBar bar = battle.game_HealthBar;
            // One hit of the full bar empties it.
            bar.takeDamage(bar.game_maxHealth);
            Play.Until(() => battle.uiObj_ContinueBattle.activeInHierarchy, "the failure screen");
            Assert.Equal(GameState.Failure, GlobalVals.currentGameState);
            Assert.True(battle.uiObj_GameState_Failure.activeInHierarchy);
            // Continuing costs the one diamond: the live count and the saved one both drop to 0,
            // the bar refills and play resumes.
            Play.Click(battle.uiObj_ContinueBattle, "Yes");
            Play.Saved().GetProperty("Diamonds", out int diamonds);
            Assert.Equal((bar.game_maxHealth, 0, 0, GameState.Playing), (bar.game_currentHealth, GlobalVals.Diamonds, diamonds, GlobalVals.currentGameState));
            NextTurn();

            bar.takeDamage(bar.game_maxHealth);
            Play.Until(() => battle.uiObj_ContinueBattle.activeInHierarchy, "the failure screen");
            // Without diamonds Yes is shown disabled, yet the click must still lead to the
            // buy-diamonds popup.
            Assert.False(battle.uiObj_GameState_Failure_YesButton.GetComponent<Button>().interactable);
            Play.Click(battle.uiObj_ContinueBattle, "Yes");
            GameObject buy = menScript_mainMenu.self.uiPopup_Diamonds;
            Play.Until(() => buy.activeInHierarchy, "the buy-diamonds popup");
            Play.Click(buy, "Close");
            Play.Until(() => SceneManager.GetActiveScene().name == "MainMenu" && ms_PageController.self.HomeScreen_Main.activeInHierarchy, "the menu");
            // A lost battle leaves no rewards to show.
            Assert.False(ms_Rewards.ShowRewards);
            Play.NoErrors();
        }

        [Fact]
        public void RefusingToContinueReturnsToTheMenu() => Sandbox.Run(Refuse);

        static void Refuse()
        {
            BattleManager battle = Battle(3, 5, 0, 1);
            battle.game_HealthBar.takeDamage(battle.game_HealthBar.game_maxHealth);
            Play.Until(() => battle.uiObj_ContinueBattle.activeInHierarchy, "the failure screen");
            Play.Click(battle.uiObj_ContinueBattle, "No");
            Play.Until(() => SceneManager.GetActiveScene().name == "MainMenu" && ms_PageController.self.HomeScreen_Main.activeInHierarchy, "the menu");
            // Refusing costs nothing: all five diamonds remain.
            Assert.Equal(5, GlobalVals.Diamonds);
            Play.NoErrors();
        }

        // Before its cooldown a member shows its profile; after it, its skill (F-Break) after the confirm popup.
        [Fact]
        public void AMemberUsesItsSkillOnceItsCooldownHasRunOut() => Sandbox.Run(SkillAfterCooldown);

        static void SkillAfterCooldown()
        {
            BattleManager battle = Battle(3, 0, 0, 1, 16, 6);
            battle_TeamUnit ember = battle.battle_teamUnits[1];
            // While the cooldown runs, a click opens the member's profile instead of the skill.
            Play.Click(ember.GetComponent<Button>());
            Assert.True(GameManager.self.Popup_ViewMember.gameObject.activeInHierarchy);
            Play.Click(GameManager.self.Popup_ViewMember.gameObject, "Close");
            while (ember.SkillCooldown > 0)
                NextTurn();
            Assert.True(ember.vfx_Skill.activeInHierarchy);

            menScript_Popup confirm = menScript_mainMenu.self.uiPopup_Confirm;
            Play.Click(ember.GetComponent<Button>());
            Assert.Contains("F-Break", confirm.Message.text);
            // No leaves the skill unused, so its cooldown stays at 0.
            Play.Click(confirm.gameObject, "No");
            Play.Wait(0.5f);
            Assert.Equal(0, ember.SkillCooldown);

            // The skill is used for real only once an enemy is targeted and the board can be
            // played.
            Play.Until(() => battle.GetTarget() != null && BattleButton().interactable, "an enemy");
            List<GemScript> fire = Gems().Where(gem => gem.Type == gemType.fire).ToList();
            battle_EnemyUnit target = battle.GetTarget();
            float health = target.currentHealth;
            Play.Click(ember.GetComponent<Button>());
            Play.Click(confirm.gameObject, "Yes");
            Assert.NotEmpty(fire);
            // gem == null goes through the == of the gem's type, which Assert.Null, taking an
            // object, bypasses.
            Assert.All(fire, gem => Assert.True(gem == null));
            // Using the skill restarts its cooldown at 3.
            Assert.Equal(3, ember.SkillCooldown);
            Play.Until(() => ember.AttackValue == 0, "the skill's attack");
            EndOfTurn();
            Assert.True(target.currentHealth < health);
            Play.NoErrors();
        }

        // Chains on a set board: a drag without a chain only swaps; vertical, horizontal, crossing, and two combos.
        [Fact]
        public void ChainsAreFoundVerticallyHorizontallyAndCrossing() => Sandbox.Run(Chains);

        static void Chains()
        {
            Battle(3, 0, 0, 1, 6);
            GemScript[,] board = BoardManager.self.Board;
            SetBoard(Base);
            Assert.False(BoardManager.self.FindChain());
            GemScript held = board[0, 0], second = board[1, 0], third = board[2, 0];
            // Each step of the drag swaps the held gem forward: x 0, 1, 2 become held at 2, second
            // at 0, third at 1.
            Play.Move(0, 0, 1, 0, 2, 0);
            Assert.Equal((held, second, third), (board[2, 0], board[0, 0], board[1, 0]));
            EndOfTurn();

            // Hearts at x 5, rows 2 to 4: a vertical chain.
            Assert.Equal(new[] { "......", "......", ".....x", ".....x", ".....x" },
                Break(0, "wedflh", "dflhwe", "lhwedh", "wedflh", "dflhwh"));
            EndOfTurn();
            // Three gems of one type at x 0 to 2 in the bottom row: a horizontal chain.
            Assert.Equal(new[] { "......", "......", "......", "......", "xxx..." },
                Break(0, "wedflh", "dflhwe", "lhwedf", "wedflh", "dddhwe"));
            EndOfTurn();
            // Water runs down x 2 (rows 0 to 2) and across row 2 (x 2 to 4), sharing (2, 2); with
            // the bottom row's three that makes two chains.
            Assert.Equal(new[] { "..x...", "..x...", "..xxx.", "......", "xxx..." },
                Break(1.2f, "wewflh", "dfwhwe", "lhwwwf", "wedflh", "eeehwe"));
            Assert.Equal(2, BoardManager.comboCount);
            Assert.Equal(95.625f, BattleManager.self.battle_teamUnits[0].AttackValue); // five water gems, the crossing one once
            EndOfTurn();
            Assert.All(Gems(), gem => Assert.NotNull(gem));
            Play.NoErrors();
        }

        // 3 gems = attack, each more gem +0.5625 of it, combos add up, 5+ hit every enemy; the leader's team type
        // (earth) x1.5, x2.5 at evolveStage 3; the master's W-Aura raises the water member's attack x1.5.
        [Fact]
        public void AttacksArePreparedByGemCountComboAndLeaderType() => Sandbox.Run(Attacks);

        static void Attacks()
        {
            BattleManager battle = Battle(3, 0, 1, 6, 1, 11, 8);
            battle_EnemyUnit other = battle.battle_enemyUnits[1];
            // The other enemy is not the target, so any hit on it comes from a chain long enough
            // to strike every enemy.
            Assert.NotSame(other, battle.GetTarget());
            Break(2.2f, "wedflw", "dflhww", "lhwedw", "weeeee", "dwwwwe");
            Assert.Equal(3, BoardManager.comboCount);
            battle_TeamUnit[] team = battle.battle_teamUnits;
            Assert.Equal((63.75f, 46.875f, 0f, 106.25f), (team[0].AttackValue, team[1].AttackValue, team[2].AttackValue, team[3].AttackValue));
            // The counter drops the fraction: 46.875 shows as "46".
            Assert.Equal("46", team[1].counterAttack.text);
            EndOfTurn();
            string[] hits = other.GetComponentsInChildren<Text>(true).Select(text => text.text).ToArray();
            // Hits drop the fraction too: 63.75 shows as "63" and 106.25 as "106".
            Assert.Contains("63", hits);
            Assert.Contains("106", hits);
            Play.NoErrors();
        }

        // Enemies count down and hit the bar (atk x2 x difficulty, halved by the leader's EnemyTypeAffected: water for
        // Mossling); a dead enemy gives coins and exp and drops its card when the chance says so.
        [Fact]
        public void EnemiesCountDownHitTheBarAndRewardTheirDeath() => Sandbox.Run(Enemies);

        static void Enemies()
        {
            BattleManager battle = Battle(3, 0, 1, 9, 1, 6);
            battle_HealthBar bar = battle.game_HealthBar;
            battle_EnemyUnit first = battle.battle_enemyUnits[0], second = battle.battle_enemyUnits[1];
            // The first enemy attacks after two turns; the second never attacks within this test.
            first.ForceCD(2);
            second.ForceCD(9);
            SetBoard(Base);
            EndOfTurn(true);
            Assert.Equal((1, bar.game_maxHealth), (first.MovesTillAttack, bar.game_currentHealth));
            SetBoard(Base);
            EndOfTurn(true);
            Play.Wait(1);
            Assert.Equal(gemType.water, first.Unit.Type);
            // A water enemy is halved by Mossling: 40 atk takes 40 off the bar (40 x 2 x 0.5).
            Assert.Equal(bar.game_maxHealth - first.Unit.atk_points * 2 * 0.5f, bar.game_currentHealth);
            // After attacking, the countdown restarts at attackRate.
            Assert.Equal(first.Unit.attackRate, first.MovesTillAttack);

            float health = first.currentHealth;
            first.takeDamage(10, battle.battle_teamUnits[1].Unit);
            Assert.Equal(health - 10, first.currentHealth);
            // The wave banner turns this inactive object on when it ends; the last wait looks for
            // exactly that.
            GameObject end = new GameObject("End");
            end.SetActive(false);
            battle.uiText_Battles.EnableOnEnd = end;

            int coins = ms_Rewards.CoinsFound, exp = (int)ms_Rewards.ExpEarned;
            // The chance is static, so it is set to 100 for a certain drop and to 0 before the
            // second kill.
            BattleManager.CardFindChance = 100;
            first.takeDamage(first.currentHealth);
            // Level 2 and 25 atk give 25 coins, and exp of (int)12.5 x 2 = 24; the fraction is
            // dropped before the doubling.
            Assert.Equal(coins + (int)(first.Unit.Level * first.Unit.atk_points * .5f), ms_Rewards.CoinsFound);
            Assert.Equal(exp + (int)(first.Unit.Level * first.Unit.atk_points * .25f) * 2, (int)ms_Rewards.ExpEarned);
            Assert.Equal(new[] { first.Unit }, ms_Rewards.foundUnits);
            Assert.Single(GameObject.Find("CanvasUI").GetComponentsInChildren<ms_CollectionCard>());
            BattleManager.CardFindChance = 0;
            second.takeDamage(second.currentHealth);
            Assert.Single(ms_Rewards.foundUnits);
            Play.Until(() => battle.game_currentBattle == 2, "the second wave");
            Play.Until(() => end.activeSelf, "the wave banner's end");
            Play.NoErrors();
        }

        // Broken hearts heal 3% of the bar each at the end of the turn.
        [Fact]
        public void HeartsHealTheBarAtTheEndOfTheTurn() => Sandbox.Run(Hearts);

        static void Hearts()
        {
            BattleManager battle = Battle(3, 0, 0, 1, 6);
            battle_HealthBar bar = battle.game_HealthBar;
            bar.takeDamage(bar.game_maxHealth / 2);
            float health = bar.game_currentHealth;
            SetBoard("wedflh", "dflhwe", "lhwedh", "wedflh", "dflhwh");
            int hearts = EndOfTurn(true);
            // The board holds three hearts in a column, and hearts that refill and break later
            // also count, hence at least 3.
            Assert.True(hearts >= 3);
            // Each heart heals 3% of the bar: 4 hearts on a bar of 200 give 24.
            Assert.Equal(health + hearts * 0.03f * bar.game_maxHealth, bar.game_currentHealth, 3);
            Play.NoErrors();
        }

        // Skill rules: swap, multi-attack, rage and a big attack (Tsunami, raised by the master's W-Aura) through the popup.
        [Fact]
        public void SkillsSwapGemsAndAttack() => Sandbox.Run(AttackSkills);

        static void AttackSkills()
        {
            BattleManager battle = Battle(3, 0, 1, 24, 4, 18, 2);
            battle_EnemyUnit target = battle.GetTarget(), other = battle.battle_enemyUnits[1];
            // The large health keeps both enemies alive through every skill, so the exact
            // remainders can be checked.
            foreach (battle_EnemyUnit enemy in new[] { target, other })
                enemy.currentHealth = enemy.startingHealth = 10000;
            int hearts = Gems().Count(gem => gem.Type == gemType.heart), water = Gems().Count(gem => gem.Type == gemType.water);
            UseSkill(battle.battle_teamUnits[1], 0);
            // The skill turns every heart into water.
            Assert.Equal((0, hearts + water), (Gems().Count(gem => gem.Type == gemType.heart), Gems().Count(gem => gem.Type == gemType.water)));
            UseSkill(battle.battle_teamUnits[0], 2);
            // A single attack of 100 on the target only.
            Assert.Equal((9900f, 10000f), (target.currentHealth, other.currentHealth));
            UseSkill(battle.battle_teamUnits[2], 1);
            // A multi-attack of 60 on each enemy.
            Assert.Equal((9840f, 9940f), (target.currentHealth, other.currentHealth));
            UseSkill(battle.battle_teamUnits[3], 1);
            // The big attack of 20 x 1.5 x 20 = 600 leaves 9240.
            Assert.Equal(9840f - 20 * 1.5f * 20, target.currentHealth);
            Play.NoErrors();
        }

        // Skill rules: time freeze, shield (enemy hits x0.25), invulnerable (no damage), heal.
        [Fact]
        public void SkillsProtectAndHealTheTeam() => Sandbox.Run(DefenceSkills);

        static void DefenceSkills()
        {
            BattleManager battle = Battle(3, 0, 0, 23, 9, 10, 5);
            battle_HealthBar bar = battle.game_HealthBar;
            battle_EnemyUnit enemy = battle.GetTarget();
            enemy.currentHealth = enemy.startingHealth = 10000;
            int moves = enemy.MovesTillAttack;
            UseSkill(battle.battle_teamUnits[0], 0);
            // Time freeze delays the enemy's attack by three moves.
            Assert.Equal(moves + 3, enemy.MovesTillAttack);

            bar.takeDamage(bar.game_maxHealth * 0.9f);
            float health = bar.game_currentHealth;
            UseSkill(battle.battle_teamUnits[3], 0);
            // From 10% of the bar, healing half the bar gives 60%.
            Assert.Equal(health + bar.game_maxHealth * 0.5f, bar.game_currentHealth, 3);

            UseSkill(battle.battle_teamUnits[1], 0);
            health = bar.game_currentHealth;
            enemy.ForceCD(1);
            SetBoard(Base);
            EndOfTurn(true);
            Play.Wait(1);
            // The shield cuts the hit to a quarter: 40 atk takes 20 (40 x 2 x 0.25).
            Assert.Equal(health - enemy.Unit.atk_points * 2 * 0.25f, bar.game_currentHealth, 3);

            UseSkill(battle.battle_teamUnits[2], 0);
            health = bar.game_currentHealth;
            enemy.ForceCD(1);
            SetBoard(Base);
            EndOfTurn(true);
            Play.Wait(1);
            // While invulnerable, the hit takes nothing.
            Assert.Equal(health, bar.game_currentHealth);
            Play.NoErrors();
        }

        // Skill rules: parasite (x1.3 damage), venom (half the enemy's attack each turn), leach (15% of the enemies'
        // health each turn), cheat time (the drag timer stops).
        [Fact]
        public void SkillsWeakenTheEnemiesTurnAfterTurn() => Sandbox.Run(TurnSkills);

        static void TurnSkills()
        {
            BattleManager battle = Battle(3, 0, 0, 12, 14, 19, 22);
            battle_HealthBar bar = battle.game_HealthBar;
            battle_EnemyUnit enemy = battle.GetTarget();
            enemy.currentHealth = enemy.startingHealth = 1000;
            // The countdown of 9 keeps the enemy from hitting the bar during this test.
            enemy.ForceCD(9);
            UseSkill(battle.battle_teamUnits[0], 0);
            enemy.takeDamage(100);
            // Parasite raises the 100 damage to 130, leaving 870.
            Assert.Equal(870f, enemy.currentHealth);

            UseSkill(battle.battle_teamUnits[3], 0);
            GemScript gem = BoardManager.self.Board[0, 0];
            // The board has to be opened before a gem can be pressed.
            if (!BoardManager.self.IsOpenBoard)
                Play.Click(BattleButton());
            Input.mousePosition = gem.transform.position;
            Input.SetMouseButton(0, true);
            // The gem is held for 4 s and must still be the one being dragged, because the drag
            // timer has stopped.
            Play.Wait(4);
            Assert.Same(gem, GameManager.self.GemBeingDragged);
            Input.SetMouseButton(0, false);
            Play.Wait(0.5f);

            UseSkill(battle.battle_teamUnits[1], 0);
            UseSkill(battle.battle_teamUnits[2], 0);
            bar.takeDamage(bar.game_maxHealth * 0.9f);
            float health = bar.game_currentHealth;
            SetBoard(Base);
            EndOfTurn(true);
            // Venom takes half the enemy's atk each turn, raised by parasite: 40 atk takes 26.
            Assert.Equal(870f - enemy.Unit.atk_points * 0.5f * 1.3f, enemy.currentHealth, 3);
            // Leach heals the bar by 15% of the enemy's 1000 health, 150, capped at the bar's
            // maximum.
            Assert.Equal(Mathf.Min(health + 1000 * 0.15f, bar.game_maxHealth), bar.game_currentHealth, 3);
            Play.NoErrors();
        }

        // Masters' leader skills (11-18) and a shield (1-10), one battle each.
        [Fact]
        public void TheMastersLeaderSkillsRaiseTheAttacks()
        {
            Sandbox.Run(Lucky);
            Sandbox.Run(Combo);
            Sandbox.Run(Offensive);
            Sandbox.Run(Brave);
        }

        [Fact]
        public void TheMastersLeaderSkillsGuardTheTeamAndPay()
        {
            Sandbox.Run(Psychic);
            Sandbox.Run(Healthy);
            Sandbox.Run(Defensive);
            Sandbox.Run(Broker);
            Sandbox.Run(Shield);
        }

        static void Lucky()
        {
            battle_TeamUnit member = Battle(11, 0, 0, 6, 1).battle_teamUnits[1];
            // Prepares again while skillActive_CriticalStrike stays on, at most 100 times. The
            // asserts expect the prep that clears it to be a x5 critical, and the next one to be
            // plain.
            for (int i = 0; i < 100 && BattleManager.self.skillActive_CriticalStrike; i++)
            {
                member.ResetAttack();
                member.PrepAttack(3);
            }
            Assert.Equal(20f * 5, member.AttackValue);
            member.ResetAttack();
            member.PrepAttack(3);
            Assert.Equal(20f, member.AttackValue);
        }

        static void Combo()
        {
            BattleManager battle = Battle(12, 0, 0, 6, 1);
            Break(0.1f, "wedflw", "dflhww", "lhwedw", "wedflh", "dflhwe");
            // One gem beyond three adds 0.5625 of 20, raised x1.5: 20 + 16.875 = 36.875.
            Assert.Equal(20f + 1.5f * 20 * 0.5625f, battle.battle_teamUnits[1].AttackValue);
        }

        static void Psychic()
        {
            battle_EnemyUnit enemy = Battle(13, 0, 0, 6).GetTarget();
            enemy.currentHealth = enemy.startingHealth = 1000;
            enemy.ForceCD(9);
            enemy.takeDamage(600);
            SetBoard(Base);
            EndOfTurn(true);
            // The enemy at 400 takes its own atk at the end of the turn: 40 atk leaves 360.
            Assert.Equal(400f - enemy.Unit.atk_points, enemy.currentHealth);
        }

        static void Healthy()
        {
            battle_HealthBar bar = Battle(14, 0, 0, 6).game_HealthBar;
            bar.takeDamage(bar.game_maxHealth / 2);
            SetBoard(Base);
            EndOfTurn(true);
            // From half the bar, one turn adds 5% of it: 55%.
            Assert.Equal(bar.game_maxHealth * 0.55f, bar.game_currentHealth, 3);
        }

        static void Offensive()
        {
            Assert.Equal(30f, Battle(15, 0, 0, 6).battle_teamUnits[0].base_AtkPoints);
        }

        // Defensive: a fifth more health (the team, the ally, the masters' hit bonuses).
        static void Defensive()
        {
            BattleManager battle = Battle(16, 0, 0, 6);
            battle_TeamUnit ally = battle.battle_Ally;
            float total = 60 + ally.Unit.hit_points + 40 + (ally.master != null ? ally.master.hit_bonus : 0);
            Assert.Equal(total * 1.2f, battle.game_HealthBar.game_maxHealth, 3);
        }

        static void Brave()
        {
            BattleManager battle = Battle(17, 0, 0, 6, 1);
            battle_TeamUnit member = battle.battle_teamUnits[1];
            member.PrepAttack(3);
            Assert.Equal(20f, member.AttackValue);
            battle.game_HealthBar.takeDamage(battle.game_HealthBar.game_maxHealth * 0.9f);
            member.ResetAttack();
            member.PrepAttack(3);
            // Below 10% of the bar the attack triples: 20 becomes 60.
            Assert.Equal(60f, member.AttackValue);
        }

        static void Broker()
        {
            BattleManager battle = Battle(18, 0, 0, 6);
            int diamonds = ms_Rewards.Diamonds;
            while (GlobalVals.currentGameState != GameState.Success)
            {
                // Waits until a wave's enemies stand, then kills them all, until the victory.
                Play.Until(() => battle.battle_CurrentEnemies.Any(e => e.currentHealth > 0) || GlobalVals.currentGameState == GameState.Success, "an enemy");
                foreach (battle_EnemyUnit enemy in battle.battle_CurrentEnemies.Where(e => e.currentHealth > 0).ToList())
                    enemy.takeDamage(enemy.currentHealth);
                Play.Wait(0.5f);
            }
            // The victory pays one diamond more.
            Assert.Equal(diamonds + 1, ms_Rewards.Diamonds);
        }

        // Coral's W-Shield: with a water member in the team, enemy hits are halved.
        static void Shield()
        {
            BattleManager battle = Battle(4, 0, 0, 6, 1);
            battle_EnemyUnit enemy = battle.GetTarget();
            enemy.ForceCD(1);
            SetBoard(Base);
            EndOfTurn(true);
            Play.Wait(1);
            // A water member in the team halves the hit: 40 atk takes 40 off.
            Assert.Equal(battle.game_HealthBar.game_maxHealth - enemy.Unit.atk_points * 2 * 0.5f, battle.game_HealthBar.game_currentHealth);
        }

        // A CurveTo of half a second reaches its end.
        [Fact]
        public void ACurveOfAnyDurationEndsAtItsEnd() => Sandbox.Run(Curve);

        static void Curve()
        {
            GameObject mover = new GameObject("Mover"), end = new GameObject("End");
            // Configured while inactive and then activated, so the curve starts with every field
            // in place.
            mover.SetActive(false);
            end.transform.localPosition = new Vector3(100, 0, 0);
            CurveTo curve = mover.AddComponent<CurveTo>();
            (curve.StartTrans, curve.EndTrans, curve.Duration) = (new GameObject("Start").transform, end.transform, 0.5f);
            (curve.CurveX, curve.CurveY, curve.CurveZ) = (new AnimationCurve(), new AnimationCurve(), AnimationCurve.Linear(0, 0, 1, 1));
            mover.SetActive(true);
            // Waits twice the half-second duration, so the curve has surely reached its end.
            Play.Wait(1);
            Assert.Equal(100f, mover.transform.localPosition.x);
        }

        // --- helpers ---

        /// <summary>A board without chains: gem type (x + 2y) % 6.</summary>
        static readonly string[] Base = { "wedflh", "dflhwe", "lhwedf", "wedflh", "dflhwe" };

        /// <summary>A veteran's battle (master, diamonds, chapter 1 mission, team); waits out the board's own 2 s start.</summary>
        static BattleManager Battle(int master, int diamonds, int mission, params int[] team)
        {
            // Seeds from the arguments, so each setup repeats: master 3, mission 1 and a team of
            // four give 314.
            Random.InitState(master * 100 + mission * 10 + team.Length);
            string folder = Play.Veteran(100, diamonds, team);
            User save = new User();
            save.Load(DatabaseManager.m_saveFileName);
            save.AddProperty("Leader", master);
            save.AddProperty("missionsProgressAvailableNetwork", "1|1|0|0|0|0|0|0|0|1|0|0|0|");
            save.Save(DatabaseManager.m_saveFileName);
            Play.Start(folder);
            Play.StartMission(1, mission);
            Play.Wait(2);
            return BattleManager.self;
        }

        static Button BattleButton()
        {
            return GameObject.Find("BattleButton").GetComponent<Button>();
        }

        static IEnumerable<GemScript> Gems()
        {
            // Flattens the 2D board; an emptied cell yields null.
            return BoardManager.self.Board.Cast<GemScript>();
        }

        /// <summary>A turn once the board is playable and an enemy stands (not amid a wave change), or the victory.</summary>
        static void NextTurn()
        {
            // && binds tighter than ||, so the victory alone ends the wait; otherwise all three
            // conditions must hold.
            Play.Until(() => GlobalVals.currentGameState == GameState.Success || BattleButton().interactable && !BoardManager.self.isBreaking
                && BattleManager.self.battle_CurrentEnemies.Any(enemy => enemy.currentHealth > 0), "the next turn");
            if (GlobalVals.currentGameState != GameState.Success)
                Play.Turn();
        }

        /// <summary>Sets the gem types of the board, rows top (y = 0) to bottom: w e d f l h.</summary>
        static void SetBoard(params string[] rows)
        {
            BoardManager board = BoardManager.self;
            for (int y = 0; y < 5; y++)
                for (int x = 0; x < 6; x++)
                {
                    // A letter outside "wedflh" gives -1, which is not a valid type and makes
                    // GemMaterials[-1] throw. Rows must be 5 strings of 6 letters.
                    int type = "wedflh".IndexOf(rows[y][x]);
                    board.Board[x, y].Type = (gemType)type;
                    // The material is set along with the type, so the gem's look follows its type.
                    board.Board[x, y].myRenderer.material = board.GemMaterials[type];
                }
        }

        /// <summary>Sets the board, lets go as a release does; after `seconds`, the emptied cells.</summary>
        static string[] Break(float seconds, params string[] rows)
        {
            SetBoard(rows);
            // PopGems is started directly, in place of a drag's release.
            BoardManager.self.StartCoroutine(BoardManager.self.PopGems());
            Play.Wait(seconds);
            // 'x' marks an emptied cell and '.' a filled one, rows from y = 0.
            return Enumerable.Range(0, 5).Select(y => new string(Enumerable.Range(0, 6)
                .Select(x => BoardManager.self.Board[x, y] == null ? 'x' : '.').ToArray())).ToArray();
        }

        /// <summary>Waits for the end of the turn (lets go first if `release`); returns the hearts broken meanwhile.</summary>
        static int EndOfTurn(bool release = false)
        {
            var hearts = new HashSet<GemScript>();
            bool Over()
            {
                foreach (GemScript gem in BoardManager.self.Board)
                    if (gem != null && gem.Type == gemType.heart)
                        hearts.Add(gem);
                return !BoardManager.self.isBreaking && BattleButton().interactable;
            }
            if (release)
            {
                // Records the board's hearts before the breaking starts, so the first hearts to go
                // are counted too.
                Over();
                BoardManager.self.StartCoroutine(BoardManager.self.PopGems());
            }
            // Every call of Over adds the hearts then on the board, so hearts that drop in and
            // break later are counted as well.
            Play.Until(Over, "the end of the turn");
            // == of the gem's type: a heart that broke during the turn now compares equal to null.
            return hearts.Count(gem => gem == null);
        }

        /// <summary>Readies the member's skill (as the tutorial does), uses it through the confirm popup, waits.</summary>
        static void UseSkill(battle_TeamUnit member, float seconds)
        {
            // Clears the cooldown so the skill can be used at once.
            member.ForceSkillCD(0);
            Play.Click(member.GetComponent<Button>());
            Play.Click(menScript_mainMenu.self.uiPopup_Confirm.gameObject, "Yes");
            Play.Wait(seconds);
        }
    }
}
