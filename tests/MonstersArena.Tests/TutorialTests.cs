/*
 * These tests drive the first-time tutorial the way a player would. Say waits for a line of the
 * guide's speech and taps past it, Video waits through a demo, and Turn and TurnsWhile play battle
 * turns once the board is settled. ToTheFourComboLesson is shared by the whole-tutorial test and
 * the four-combo test and leaves the game on the boss's four-combo board. The remaining tests edit
 * or reuse a veteran save to check how the tutorial resumes, how it stays off once completed, and
 * how leaving the new-user page completes it.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The first-time tutorial (ConversationManager's tutorials 0 to 6).</summary>
    public class TutorialTests
    {
        // ---- helpers ----

        static Text Speech => ConversationManager.Instance.transform.Find("SpeechArea/Message").GetComponent<Text>();

        /// <summary>A click anywhere: the mouse button is down for one frame.</summary>
        static void Tap()
        {
            // There are two steps of Game.FrameTime: one frame with the button down, then one with
            // it up, so each Tap is a full press and release.
            Input.SetMouseButton(0, true);
            Engine.Step(Game.FrameTime);
            Input.SetMouseButton(0, false);
            Engine.Step(Game.FrameTime);
        }

        /// <summary>Waits until Naomi says `words` (the game shows "Tap" as "Click"), then clicks to go on.</summary>
        static void Say(string words)
        {
            // The wait also needs IsTalking to be false, so the tap lands only after the whole
            // line is shown. The Contains check lets a caller pass just a fragment of the line.
            Play.Until(() => Speech.gameObject.activeInHierarchy && Speech.text.Contains(words) && !ConversationManager.IsTalking, "Naomi saying \"" + words + "\"");
            Play.Wait(0.1f);
            Tap();
        }

        /// <summary>Watches a gem "video" loop once, then clicks to go on.</summary>
        static void Video()
        {
            // This is a fixed wait. No condition is polled while the demo plays.
            Play.Wait(2.5f);
            Tap();
        }

        static void Turn(gemType? type)
        {
            // The board counts as playable only when gems can be moved, nothing is breaking, and
            // every cell of the Board array holds a gem. Cast flattens the array so All can check
            // each cell.
            Play.Until(() => GameManager.self._CanMoveGems && !BoardManager.self.isBreaking
                && BoardManager.self.Board.Cast<GemScript>().All(gem => gem != null), "the board to be playable");
            // The gem type is passed on unchanged, and null leaves the choice to Play.Turn.
            Play.Turn(type);
        }

        static void TurnsWhile(System.Func<bool> fighting, gemType? type = null)
        {
            // The condition is checked before each turn, so no turn is played if it is already
            // false.
            while (fighting())
                Turn(type);
        }

        /// <summary>Closes the level-up popups the rewards summary shows, then presses its Continue.</summary>
        static void Continue()
        {
            Transform summary = ms_PageController.self.uiMenu_Summary.transform;
            string[] popups = { "LevelUpPopup", "UnitLevelUpPopup", "UnitMaxLevelPopup" };
            while (true)
            {
                // Continue is tested with activeInHierarchy but the popups with activeSelf. The
                // wait ends when either the button shows or any popup is switched on.
                Play.Until(() => summary.Find("Continue").gameObject.activeInHierarchy || popups.Any(popup => summary.Find(popup).gameObject.activeSelf), "the rewards");
                string shown = popups.FirstOrDefault(popup => summary.Find(popup).gameObject.activeSelf);
                // When no popup is active the loop ends. Otherwise the shown popup's Close is
                // clicked and the check repeats, so stacked popups close one at a time.
                if (shown == null)
                    break;
                Play.Click(summary.gameObject, shown + "/Close");
            }
            Play.Click(summary.gameObject, "Continue");
        }

        static void Home(string page)
        {
            // The page name builds the button path, for example "Characters" gives
            // "MenuLower/Menu_Characters".
            Play.Click(ms_PageController.self.HomeScreen_Main, "MenuLower/Menu_" + page);
        }

        /// <summary>
        /// A new player picks the fire master (so the lessons' leader is fire), goes through the intro (tutorial 0)
        /// and the first battle (tutorial 1) up to the four-combo lesson's board.
        /// </summary>
        static void ToTheFourComboLesson()
        {
            Play.Start();
            Play.ChooseMaster(screen => screen.fireTypeButton, female: false);
            Say("I'm Naomi");
            Say("Wild monsters");
            Say("first monster");

            // The first battle runs in its own scene, so the test waits for the active scene name
            // to change.
            Play.Until(() => SceneManager.GetActiveScene().name == "GameScene", "the first battle");
            Say("These are your monsters");
            Say("this is the enemy");
            Say("team's health");
            Say("battle button");
            Play.Click(GameObject.Find("BattleButton").GetComponent<Button>());
            Say("Drag a gem");
            Video();
            Say("Now it's your turn");
            // Turns with fire gems, the chosen master's type, repeat while the first battle lasts.
            TurnsWhile(() => BattleManager.self.game_currentBattle == 1, gemType.fire);
            Say("Great job");
            Say("CD number");
            // A single turn with no preferred gem type.
            Turn(null);
            Say("Ouch!");
            Say("heart gems");
            Video();
            Say("heal up");
            // Turns go on until the tutorial's battle counter reaches the battle total, where the
            // boss lesson begins.
            TurnsWhile(() => ConversationManager.CurrentBattle < BattleManager.self.game_totalBattles);
            Say("here comes the boss");
            Say("chain of 4");
            Video();
            // The wait ends with gems movable and the board settled, ready for a move on the
            // lesson's fixed layout.
            Play.Until(() => GameManager.self._CanMoveGems && !BoardManager.self.isBreaking, "the four-combo board");
        }

        /// <summary>On the fire leader's four-combo board (BoardManager.tut_layout_combo_fire): five fire gems in the bottom row.</summary>
        static void FiveFireGems()
        {
            Play.Move(3, 2, 3, 3, 3, 4);
        }

        // ---- 4. The whole tutorial ----

        [Fact]
        public void ANewPlayerPlaysTheWholeTutorial() => Sandbox.Run(WholeTutorial);

        static void WholeTutorial()
        {
            ToTheFourComboLesson();
            FiveFireGems();
            Say("You did it");
            // After the win the game returns to the MainMenu scene before the rewards line.
            Play.Until(() => SceneManager.GetActiveScene().name == "MainMenu", "the menu");
            Say("Here are your rewards");
            Continue();

            // 2: a caught monster joins the team by drag and drop, then back to the map
            Say("get your team ready");
            Home("Characters");
            Say("This is your team");
            Say("Drag the monster you caught");
            CharactersScreen team = Play.Page("Characters").GetComponent<CharactersScreen>();
            // The dragged unit is the first grid slot holding a unit other than the team's first
            // member. It is dropped on team slot 1.
            Play.DragUnit(team.UnitsGrid.GetComponentsInChildren<UnitSelecting>().First(slot => slot.unit != null && slot.unit != UnitManager.units_Current[0]), team.currentUnitsImages[1]);
            Say("Well done");
            Say("mix your colors");
            Say("back to the map");
            Home("WorldMap");

            // 3: the tutorial chapter and mission, an ally, the second battle with a target and a skill
            Say("A new chapter");
            Play.Click(ConversationManager.Instance.TutorialChapter.GetComponent<Button>());
            Say("get ready for battle");
            Play.Click(ConversationManager.Instance.TutorialSelection, "TutorialMission");
            Say("Pick an ally");
            Play.Click(ConversationManager.Instance.TutAllySelection, "Ally0");
            Play.Until(() => SceneManager.GetActiveScene().name == "GameScene", "the second battle");
            Say("target of your attacks");
            Play.Until(() => BattleManager.self.battle_CurrentEnemies.Count > 0, "the enemies");
            // Clicking an enemy's Button makes it the target the guide just spoke about.
            Play.Click(BattleManager.self.battle_CurrentEnemies[0].GetComponent<Button>());
            TurnsWhile(() => BattleManager.self.game_currentBattle < BattleManager.self.game_totalBattles);
            Say("The boss is here");
            // Clicking the first team unit's Button uses its skill during the boss fight.
            Play.Click(BattleManager.self.battle_teamUnits[0].GetComponent<Button>());
            Say("Skills charge up again");
            // Turns continue while the state is Playing or Attacking, that is, until the battle
            // has ended.
            TurnsWhile(() => GlobalVals.currentGameState == GameState.Playing || GlobalVals.currentGameState == GameState.Attacking);
            Continue();

            // 4: fusing a monster into the one in the team's second slot
            Say("make your monsters stronger");
            Home("Characters");
            Say("monster in the second slot");
            Play.Click(team.currentUnitsImages[1].GetComponent<Button>());
            Say("to power it up");
            Play.Click(Play.Page("UnitName"), "Fuse");
            Say("an empty slot");
            Play.Click(Play.Page("FuseScreen"), "Ingredient1");
            Say("Pick the monster");
            // The ingredient is the first grid unit not in the current team.
            Play.Click(team.UnitsGrid.GetComponentsInChildren<UnitSelecting>().First(slot => slot.unit != null && !UnitManager.units_Current.Contains(slot.unit)).GetComponent<Button>());
            Say("Fuse button");
            Play.Click(Play.Page("FuseScreen"), "Fuse");
            Say("gained experience");

            // 5: the evolve screen, then back to the map; 6: the end
            Say("evolve into a new");
            Play.Click(Play.Page("UnitName"), "Evolve");
            Say("To evolve a monster");
            Home("WorldMap");
            Say("ready, Master");
            Say("Good luck");

            // The completion flag is read from the save under the TutorialPrefs key.
            Play.Saved().GetProperty(ConversationManager.TutorialPrefs, out bool completed);
            Assert.True(completed);
            // Every tutorial must be completed and none still running.
            Assert.All(ConversationManager.Instance.GetTutorials, tutorial => Assert.True(tutorial.IsCompleted && !tutorial.IsRunning));
            Play.NoErrors();
        }

        // ---- the tutorial's rules ----

        [Fact]
        public void OnlyAChainOfFourOfTheLeadersGemsHurtsTheFirstBoss() => Sandbox.Run(FourComboLesson);

        static void FourComboLesson()
        {
            ToTheFourComboLesson();
            // The boss is the first enemy still alive, and its health is kept for comparison.
            battle_EnemyUnit boss = BattleManager.self.battle_CurrentEnemies.First(enemy => enemy.currentHealth > 0);
            float health = boss.currentHealth;

            Play.Move(4, 4, 3, 4); // three fire gems: the lesson shows its video again
            // A move that fails the lesson disables gem moves and shows the demo screen again.
            Play.Until(() => !GameManager.self._CanMoveGems && GameManager.self.tut_DemoScreen.gameObject.activeSelf && !BoardManager.self.isBreaking, "the video again");
            Play.Wait(3); // the team's attacks come after the gems settle
            // The boss's health is unchanged after a three-gem chain.
            Assert.Equal(health, boss.currentHealth);

            Video();
            Play.Until(() => GameManager.self._CanMoveGems, "the four-combo board");
            FiveFireGems();
            // Only the five-gem chain lowers the boss's health.
            Play.Until(() => boss.currentHealth < health, "the boss hurt");
            Say("You did it");
            Play.NoErrors();
        }

        [Fact]
        public void AnUnfinishedTutorialResumesAtTheFirstOneNotCompleted() => Sandbox.Run(Resume);

        static void Resume()
        {
            string folder = Play.Veteran(100, 5, 1, 6);
            User user = new User();
            user.Load(DatabaseManager.m_saveFileName);
            // Clearing the overall flag and the flags of tutorials 3 to 6 leaves 0 to 2 as the
            // veteran save stored them, so the game resumes at tutorial 3.
            user.AddProperty(ConversationManager.TutorialPrefs, false);
            for (int i = 3; i < 7; i++)
                user.AddProperty("ConversationManager.Tutorial" + i, false);
            user.Save(DatabaseManager.m_saveFileName);

            Play.Start(folder);
            Play.Until(() => Speech.text.Contains("A new chapter") && !ConversationManager.IsTalking, "Naomi");
            avatar_naomi naomi = ConversationManager.Instance.GetComponentInChildren<avatar_naomi>();
            naomi.SetState(avatar_state.winking, 60, true); // once, then back to blinking
            Play.Wait(1);
            // One second after the state change, the avatar's sprite must again be one of its
            // Blinking frames.
            Assert.Contains(naomi.Avatar.sprite, naomi.Blinking);
            Say("A new chapter");
            Tutorial[] tutorials = ConversationManager.Instance.GetTutorials;
            // There must be exactly seven tutorials, numbered 0 to 6 in order.
            Assert.Equal(Enumerable.Range(0, 7), tutorials.Select(tutorial => tutorial.TutorialNumber));
            Assert.Equal(new[] { 3 }, tutorials.Where(tutorial => tutorial.IsRunning).Select(tutorial => tutorial.TutorialNumber));
            Assert.False(ConversationManager.CanRunTutorial(1)); // completed
            Assert.False(ConversationManager.CanRunTutorial(3)); // running
            Assert.True(ConversationManager.CanRunTutorial(4));
            // Setting the global flag by hand blocks even tutorial 4, which could run just before.
            ConversationManager.TutorialCompleted = true;
            Assert.False(ConversationManager.CanRunTutorial(4));
            Play.NoErrors();
        }

        [Fact]
        public void ACompletedTutorialDoesNotRunAgain() => Sandbox.Run(Completed);

        static void Completed()
        {
            Play.Start(Play.Veteran(100, 5, 1, 6));
            Play.Until(() => ms_PageController.self.HomeScreen_Main.activeInHierarchy, "the home screen");
            // For a player who has finished the tutorial, the conversation object stays inactive
            // on the home screen.
            Assert.False(ConversationManager.Instance.gameObject.activeSelf);

            Play.StartMission(1, 0);
            Assert.DoesNotContain(ConversationManager.Instance.GetTutorials, tutorial => tutorial.IsRunning);
            Assert.False(ConversationManager.Instance.gameObject.activeSelf);
            // One plain turn shows the battle plays with no tutorial running.
            Play.Turn();
            Play.NoErrors();
        }

        [Fact]
        public void LeavingTheNewUserPageCompletesTheTutorial() => Sandbox.Run(NewUser);

        static void NewUser()
        {
            Play.Start();
            Play.ChooseMaster(screen => screen.waterTypeButton, female: true);
            // The page is opened directly through the page controller, not by a button.
            ms_PageController.self.ChangePageTo("NewUser");
            GameObject page = Play.Page("NewUser");
            page.GetComponent<ms_Register>().loginStr.text = "Marina";
            Play.Wait(0.1f);
            // Typing a login does not complete the tutorial on its own.
            Assert.False(ConversationManager.TutorialCompleted);

            Play.Click(page, "Register");
            // Only the Register click sets the flag and moves on to the main menu page.
            Assert.True(ConversationManager.TutorialCompleted);
            Assert.True(Play.Page("menu_main").activeSelf);
        }
    }
}
