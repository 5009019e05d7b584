/*
 * Drives the main menu from a veteran save through stamina, daily rewards, the free diamond and
 * its ad, diamond and coin purchases, settings, Facebook and registration. Each test checks both
 * the live values in GlobalVals and the trackers, and the User that Play.Saved reads back. The
 * local Veteran helper loads the save Play.Veteran wrote, lets a test change its properties and
 * saves it again. The folder it returns is then passed to Play.Start, so times such as
 * LastStaminaUpdateTime or RewardDate are set relative to DateTime.Now. Facts that hold two cases
 * run each case in its own Sandbox.Run, and most cases wait on Home before clicking.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ads;
using Billing;
using Facebook;
using Notifications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Stamina, daily rewards, the free diamond, shop purchases, settings, social and register, each from
    /// the start of a player who has finished the tutorial.
    /// </summary>
    public class MenuTests
    {
        // ---- 16. Stamina

        [Fact]
        public void StaminaRegeneratesIsShownSavedRefilledAndPaid() => Sandbox.Run(Stamina);

        static void Stamina()
        {
            // level 2: at most 45 + 2 * 2 = 49, 7.5% of it (3) every 10 minutes
            string folder = Veteran(0, 0, user =>
            {
                user.AddProperty("Stamina", 10);
                // 35 minutes ago holds three whole 10-minute steps of 3 stamina each, so 10
                // becomes 19. The remaining 5 minutes earn nothing.
                user.AddProperty("LastStaminaUpdateTime", DateTime.Now.AddMinutes(-35).ToString());
                // One stored refill, which the shop's refill below uses up, leaving StamFills at
                // 0.
                user.AddProperty("StamFills", 1);
            });
            Play.Start(folder);
            Home();
            ms_StaminaTracker tracker = ms_StaminaTracker.Instance;
            Play.Until(() => tracker.uiLabel_Stamina.text == "19 / 49", "the stamina label");
            // The bar fills to the same fraction as the label, 19 of 49, to four decimals.
            Assert.Equal(19f / 49f, tracker.StaminaBar.fillAmount, 4);
            Assert.Equal(19, SavedInt("Stamina"));
            // The saved time is moved to about now once the gain is applied.
            Play.Saved().GetProperty("LastStaminaUpdateTime", out string last);
            Assert.InRange((DateTime.Now - DateTime.Parse(last, null, DateTimeStyles.NoCurrentDateDefault)).TotalMinutes, 0, 1); // its day too
            Assert.Equal(10 * 10 * 60, LocalNotifications.Scheduled[3].Seconds); // 30 to go, 3 every 10 minutes

            // a refill from the shop
            Play.Click(ms_PageController.self.MenuLower.gameObject, "Menu_Shop");
            GameObject shop = Play.Page("Shop");
            Play.Click(shop, "StaminaRefill");
            // With a refill in stock, the popup's Refill fills stamina to the maximum and spends
            // the refill rather than a diamond; this save has no diamonds.
            Play.Click(shop, "StaminaRefillPopup/Refill");
            Assert.Equal((49, 0), (ms_StaminaTracker.CurrentStamina, GlobalVals.StaminaRefills));
            Assert.True(tracker.uiPop_Restored.activeSelf);
            Assert.Equal((49, 0), (SavedInt("Stamina"), SavedInt("StamFills")));

            // a mission costs 3
            Play.Click(tracker.uiPop_Restored, "Close");
            // Starting mission 0 of chapter 1 takes 3 from the full 49, leaving 46 both in memory
            // and in the save.
            Play.StartMission(1, 0);
            Assert.Equal(46, ms_StaminaTracker.CurrentStamina);
            Assert.Equal(46, SavedInt("Stamina"));
            Play.NoErrors();
        }

        [Fact]
        public void AMissionShortOfStaminaAsksForADiamondToRestoreIt() => Sandbox.Run(StaminaForADiamond);

        static void StaminaForADiamond()
        {
            // Two stamina and one diamond: too little for the 3-stamina mission, and exactly the
            // one diamond the refill costs.
            Play.Start(Veteran(0, 1, user => user.AddProperty("Stamina", 2)));
            Home();
            OpenMission(1, 0);
            Play.Click(ms_PageController.self.menuPage_selectAlly, "Ally0");
            ms_StaminaTracker tracker = ms_StaminaTracker.Instance;
            Assert.True(tracker.uiPopup_Stamina.activeSelf);
            // A second of play shows that the mission does not start while the popup is open.
            Play.Wait(1);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            Play.Click(tracker.uiPopup_Stamina, "Refill");
            // The refill restores the maximum of 49 and spends the only diamond.
            Assert.Equal((49, 0), (ms_StaminaTracker.CurrentStamina, GlobalVals.Diamonds));
            Assert.True(tracker.uiPop_Restored.activeSelf && !tracker.uiPopup_Stamina.activeSelf);
            Assert.Equal((49, 0), (SavedInt("Stamina"), SavedInt("Diamonds")));
            Play.NoErrors();
        }

        // the shop's "refill stamina?": with no refills left, Refill answers yes and a diamond is spent; its close answers no
        [Fact]
        public void TheShopsStaminaRefillAnswersYesAndItsCloseNo() => Sandbox.Run(ShopStamina);

        static void ShopStamina()
        {
            // Two diamonds and no stored refills, so Refill spends one diamond and leaves 1.
            Play.Start(Veteran(0, 2, user => user.AddProperty("Stamina", 2)));
            Home();
            Play.Click(ms_PageController.self.MenuLower.gameObject, "Menu_Shop");
            menScript_Shop shop = Play.Page("Shop").GetComponent<menScript_Shop>();
            Play.Click(shop.gameObject, "StaminaRefill");
            Play.Click(shop.uiPopup_Stamina, "Refill");
            Assert.Equal((49, 1), (ms_StaminaTracker.CurrentStamina, GlobalVals.Diamonds));
            Assert.True(shop.popupRestoreStamina.activeSelf && !shop.uiPopup_Stamina.activeSelf);
            Assert.Equal((49, 1), (SavedInt("Stamina"), SavedInt("Diamonds")));

            Play.Click(shop.gameObject, "StaminaRefill");
            // Closing the question leaves ConfirmationChoice at 0, the no answer.
            Play.Click(shop.uiPopup_Stamina, "Close");
            Assert.Equal(0, GlobalVals.ConfirmationChoice);
            Play.NoErrors();
        }

        [Fact]
        public void StaminaGrowsOnlyByWholeStepsOfTenMinutesUpToTheMaximum()
        {
            // Both cases run one after the other, each in its own sandbox.
            Sandbox.Run(StaminaSteps);
            Sandbox.Run(StaminaCap);
        }

        [Fact]
        public void AStoredStaminaWithoutItsTimeIsKept() => Sandbox.Run(StaminaWithoutTime);

        static void StaminaWithoutTime()
        {
            Play.Start(Veteran(0, 0, user =>
            {
                user.AddProperty("Stamina", 10);
                // Drops every LastStaminaUpdateTime property, so the save holds a stamina with no
                // time to count from.
                user.Properties = user.Properties.FindAll(property => property.Name != "LastStaminaUpdateTime");
            }));
            // With no time stored, the saved 10 is shown and saved as it was.
            Play.Until(() => ms_StaminaTracker.Instance.uiLabel_Stamina.text == "10 / 49", "the stored stamina", 10);
            Assert.Equal(10, SavedInt("Stamina"));
            Play.NoErrors();
        }

        static void StaminaSteps()
        {
            // The time string is built once so the saved value can be compared with it exactly.
            // Nine minutes is less than one step.
            string nineMinutesAgo = DateTime.Now.AddMinutes(-9).ToString();
            Play.Start(Veteran(0, 0, user =>
            {
                user.AddProperty("Stamina", 10);
                user.AddProperty("LastStaminaUpdateTime", nineMinutesAgo);
            }));
            // Waits until the tracker has saved stamina once, then two more seconds. Neither the
            // stamina nor the saved time may have moved, so a partial step is neither counted nor
            // thrown away.
            Play.Until(() => Play.Saved().ContainsProperty("Stamina"), "the stamina's first save", 10);
            Play.Wait(2);
            Assert.Equal(10, ms_StaminaTracker.CurrentStamina);
            Play.Saved().GetProperty("LastStaminaUpdateTime", out string kept);
            Assert.Equal(nineMinutesAgo, kept);
            Play.NoErrors();
        }

        static void StaminaCap()
        {
            Play.Start(Veteran(0, 0, user =>
            {
                user.AddProperty("Stamina", 40);
                // Five hours hold 30 steps, 90 stamina, so 40 would reach 130 but stops at the
                // maximum of 49.
                user.AddProperty("LastStaminaUpdateTime", DateTime.Now.AddHours(-5).ToString());
            }));
            Play.Until(() => ms_StaminaTracker.Instance.uiLabel_Stamina.text == "49 / 49", "the full stamina");
            Assert.Equal(49, SavedInt("Stamina"));
            Play.NoErrors();
        }

        // ---- 17. Daily rewards

        [Fact]
        public void TheDailyRewardsShowTheDaysAndClaimingAddsTheDaysReward() => Sandbox.Run(DailyRewardsClaim);

        static void DailyRewardsClaim()
        {
            // Day 3 of the streak, starting with 100 coins.
            DailyRewards daily = OpenDailyRewards(3, 100);
            Assert.True(daily.gameObject.activeInHierarchy);
            // These are the five days' coins, their diamonds and whether each day gives a stamina
            // refill. days[1] marks today, the third, and the ticks mark the two days already
            // claimed.
            Assert.Equal(new[] { "500", "1000", "1500", "2000", "3000" }, daily.rewardDays.Select(day => day.slotText[0].text));
            Assert.Equal(new[] { "0", "0", "0", "1", "2" }, daily.rewardDays.Select(day => day.slotText[1].text));
            Assert.Equal(new[] { false, false, true, false, true }, daily.rewardDays.Select(day => day.stamina.activeSelf));
            Assert.Equal(new[] { false, false, true, false, false }, daily.rewardDays.Select(day => day.days[1].enabled));
            Assert.Equal(new[] { true, true, false, false, false }, daily.rewardDays.Select(day => day.tick.enabled));
            Assert.Contains("3 consecutive days", daily.RewardNotice.text);

            Play.Click(daily.gameObject, "Claim");
            // Day 3 gives 1500 coins and a refill: 100 + 1500 = 1600 coins, no diamonds, one
            // refill.
            Assert.Equal((1600, 0, 1), (GlobalVals.CoinsFound, GlobalVals.Diamonds, GlobalVals.StaminaRefills));
            Assert.False(daily.ClaimButton.activeSelf);
            User saved = Play.Saved();
            saved.GetProperty("RewardDate", out string date);
            // The next reward date is the server's day plus one, and DaysLogged moves from 3 to 4.
            Assert.Equal(ServerCommunication.CurrentDateTime.AddDays(1).ToLongDateString(), date);
            Assert.Equal((1600, 1, 4), (SavedInt("Coins"), SavedInt("StamFills"), SavedInt("DaysLogged")));

            // back on the menu the next day's reward is not offered yet
            Play.Click(daily.gameObject, "Close");
            // Reloading the scene while that date is still ahead leaves the page hidden.
            ReturnToMenu();
            Assert.False(daily.gameObject.activeSelf);
            Play.NoErrors();
        }

        [Fact]
        public void TheDaysLoggedPickTheMarkedDayTheTicksAndTheReward()
        {
            Sandbox.Run(FirstDay);
            Sandbox.Run(LastDay);
        }

        static void FirstDay()
        {
            DailyRewards daily = OpenDailyRewards(1);
            // A first-day streak marks day 1 and shows no ticks. Its claim gives 500 coins and
            // moves DaysLogged to 2.
            Assert.Equal(new[] { true, false, false, false, false }, daily.rewardDays.Select(day => day.days[1].enabled));
            Assert.DoesNotContain(daily.rewardDays, day => day.tick.enabled);
            Play.Click(daily.gameObject, "Claim");
            Assert.Equal((500, 0, 0), (GlobalVals.CoinsFound, GlobalVals.Diamonds, GlobalVals.StaminaRefills));
            Assert.Equal(2, SavedInt("DaysLogged"));
            Play.NoErrors();
        }

        // after the fifth day the days start again at the first
        static void LastDay()
        {
            DailyRewards daily = OpenDailyRewards(5);
            Assert.Equal(new[] { false, false, false, false, true }, daily.rewardDays.Select(day => day.days[1].enabled));
            Assert.Equal(new[] { true, true, true, true, false }, daily.rewardDays.Select(day => day.tick.enabled));
            Play.Click(daily.gameObject, "Claim");
            // Day 5 gives 3000 coins, 2 diamonds and a refill, and DaysLogged wraps from 5 back to
            // 1.
            Assert.Equal((3000, 2, 1), (GlobalVals.CoinsFound, GlobalVals.Diamonds, GlobalVals.StaminaRefills));
            Assert.Equal(1, SavedInt("DaysLogged"));

            Play.Click(daily.gameObject, "Close");
            // Setting RewardDate on the in-memory user to today makes the reward due again when
            // the menu reloads, and the page then marks the first day.
            DatabaseManager.currentUser.AddProperty("RewardDate", DateTime.Now.ToLongDateString());
            ReturnToMenu();
            Assert.True(daily.gameObject.activeSelf);
            Assert.True(daily.rewardDays[0].days[1].enabled);
            Play.NoErrors();
        }

        /// <summary>A veteran whose daily reward's day has come: the page shows by itself on the home screen.</summary>
        static DailyRewards OpenDailyRewards(int daysLogged, int coins = 0)
        {
            Play.Start(Veteran(coins, 0, user =>
            {
                user.AddProperty("DaysLogged", daysLogged);
                // A RewardDate of today makes the reward due, so the page opens without a click.
                user.AddProperty("RewardDate", DateTime.Now.ToLongDateString());
            }));
            Home();
            return Play.Page("DailyRewards").GetComponent<DailyRewards>();
        }

        static void ReturnToMenu()
        {
            // Loading MainMenu again and waiting a second re-runs the scene's start-up before Home
            // waits for the home screen.
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
            Play.Wait(1);
            Home();
        }

        // ---- 18. Free diamond and ads

        [Fact]
        public void TheFreeDiamondIsDueOnceItsTimeHasPassedAndTakingItSetsTheNextTime() => Sandbox.Run(FreeDiamond);

        static void FreeDiamond()
        {
            // A time one minute in the past makes the free diamond due.
            Play.Start(Veteran(0, 0, user => user.AddProperty("NextDiamondDateTime", DateTime.Now.AddMinutes(-1).ToString())));
            Home();
            Play.Until(() => GlobalVals.FreeDiamondAvailable, "the free diamond");
            ms_AdRewardTracker tracker = ms_AdRewardTracker.instance;
            // "Not enough diamonds" (a summon without them) and the diamonds store offer the free diamond's video
            Play.Click(ms_PageController.self.MenuLower.gameObject, "Menu_Summon");
            // The first summon option with no diamonds opens the not-enough popup.
            Play.Click(Play.Page("Summon"), "Option0");
            Assert.True(tracker.PopInsufficient_FreeDiamond.gameObject.activeInHierarchy && tracker.ShopFreeDiamondButton.gameObject.activeSelf);

            // Taken before the click. The saved next time must lie within 5 seconds of three hours
            // after the server's time.
            DateTime next = ServerCommunication.CurrentDateTime.AddHours(3);
            Play.Click(tracker.PopInsufficient_FreeDiamond);
            // Taking it plays one incentivized ad and adds one diamond, which is saved at once.
            Assert.Equal(new[] { "incentivized" }, AdNetwork.Shown);
            Assert.Equal((1, 1), (GlobalVals.Diamonds, SavedInt("Diamonds")));
            Assert.False(GlobalVals.FreeDiamondAvailable);
            Assert.False(tracker.ShopFreeDiamondButton.gameObject.activeSelf || tracker.PopInsufficient_FreeDiamond.gameObject.activeSelf);
            User saved = Play.Saved();
            saved.GetProperty("NextDiamondDateTime", out string date);
            Assert.InRange((DateTime.Parse(date, null, DateTimeStyles.NoCurrentDateDefault) - next).Duration().TotalSeconds, 0, 5);
            // Eleven seconds later the diamond is still not due.
            Play.Wait(11);
            Assert.False(GlobalVals.FreeDiamondAvailable);
            Play.NoErrors();
        }

        [Fact]
        public void TheFreeDiamondWaitsThreeHoursUnlessItsTimeLiesFurtherAhead()
        {
            Sandbox.Run(DiamondInAnHour);
            Sandbox.Run(DiamondInFourHours);
        }

        static void DiamondInAnHour()
        {
            // One hour ahead is not due, and the remaining time reads between 55 and 60 minutes.
            FreeDiamondChecked(DateTime.Now.AddHours(1));
            Assert.False(GlobalVals.FreeDiamondAvailable || ms_AdRewardTracker.instance.ShopFreeDiamondButton.gameObject.activeSelf);
            Assert.InRange(ms_AdRewardTracker.TimeToNextDiamond.TotalMinutes, 55, 60);
        }

        static void DiamondInFourHours()
        {
            // Four hours ahead is more than the three-hour wait, and such a time counts as due at
            // once.
            FreeDiamondChecked(DateTime.Now.AddHours(4));
            Assert.True(GlobalVals.FreeDiamondAvailable);
        }

        /// <summary>Starts with the next free diamond due at `next` and waits for the tracker's first look at it.</summary>
        static void FreeDiamondChecked(DateTime next)
        {
            Play.Start(Veteran(0, 0, user => user.AddProperty("NextDiamondDateTime", next.ToString())));
            // A TimeToNextDiamond other than zero marks the tracker's first check.
            Play.Until(() => ms_AdRewardTracker.TimeToNextDiamond != TimeSpan.Zero, "the free diamond's check");
        }

        // ---- 19. Shop purchases

        [Fact]
        public void AShopPurchaseAnsweredUnpaidGrantsNothingAndLiftsTheBlock() => Sandbox.Run(UnpaidPurchase);

        static void UnpaidPurchase()
        {
            Play.Start(Play.Veteran(100, 2, 1, 6));
            GameObject store = OpenStore();
            // Neither purchase is answered paid, so both leave coins and diamonds at 100 and 2,
            // lift the screen block and show no confirmation.
            Play.Click(store, "5gems");
            Play.Click(store, "5000coins");
            Assert.False(store.GetComponent<IAPmanager>().m_screenBlock.activeSelf);
            Assert.Equal((100, 2), (GlobalVals.CoinsFound, GlobalVals.Diamonds));
            Assert.Equal((100, 2), (SavedInt("Coins"), SavedInt("Diamonds")));
            Assert.False(menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf);
            Play.NoErrors();
        }

        [Fact]
        public void APaidPurchaseAddsTheProductsDiamondsOrCoinsAndSaves() => Sandbox.Run(PaidPurchase);

        static void PaidPurchase()
        {
            Play.Start(Play.Veteran(100, 2, 1, 6));
            GameObject store = OpenStore();
            // With AnswerPaid set, 65gems adds 65 diamonds (2 + 65 = 67) and shows the
            // confirmation. 11000coins then adds 11000 coins (100 + 11000 = 11100).
            BillingStore.AnswerPaid = true;
            Play.Click(store, "65gems");
            Assert.Equal((100, 67), (GlobalVals.CoinsFound, GlobalVals.Diamonds));
            Assert.True(menScript_mainMenu.self.uiPopup_Confirm.gameObject.activeSelf);
            Play.Click(store, "11000coins");
            Assert.Equal((11100, 67), (GlobalVals.CoinsFound, GlobalVals.Diamonds));
            Assert.Equal((11100, 67), (SavedInt("Coins"), SavedInt("Diamonds")));
            Assert.False(store.GetComponent<IAPmanager>().m_screenBlock.activeSelf);
            Play.NoErrors();
        }

        /// <summary>From the home screen: the shop, then its diamonds store.</summary>
        static GameObject OpenStore()
        {
            Home();
            Play.Click(ms_PageController.self.MenuLower.gameObject, "Menu_Shop");
            Play.Click(Play.Page("Shop"), "Diamonds");
            GameObject store = Play.Page("BuyGems");
            Assert.True(store.activeInHierarchy);
            return store;
        }

        // ---- 21. Settings

        [Fact]
        public void SettingsSetTheVolumesAndNotificationsAndTheMusicVolumeIsKept() => Sandbox.Run(Settings);

        static void Settings()
        {
            // A stored music volume of 0.3 must reach ms_Settings once the page has had a tenth of
            // a second.
            Play.Start(Veteran(0, 0, user => user.AddProperty("Music.Volume", 0.3f)));
            Home();
            Play.Click(ms_PageController.self.MenuLower.gameObject, "Menu_Settings");
            GameObject page = Play.Page("Settings");
            Play.Wait(0.1f);
            Assert.Equal(0.3f, ms_Settings.vol_music);

            // Moving the sliders and toggles updates ms_Settings directly. The menu's AudioSource
            // follows the music volume, and the new volume is written to the current user in
            // memory.
            page.transform.Find("MusicVolume").GetComponent<Slider>().value = 0.5f;
            page.transform.Find("SoundVolume").GetComponent<Slider>().value = 0.25f;
            page.transform.Find("SkillNotifications").GetComponent<Toggle>().isOn = false;
            page.transform.Find("GeneralNotifications").GetComponent<Toggle>().isOn = false;
            Assert.Equal((0.5f, 0.25f, false, false), (ms_Settings.vol_music, ms_Settings.vol_sound, ms_Settings.notif_skill, ms_Settings.notif_general));
            Assert.Equal(0.5f, menScript_mainMenu.self.GetComponent<AudioSource>().volume);
            DatabaseManager.currentUser.GetProperty("Music.Volume", out float volume);
            Assert.Equal(0.5f, volume);
            Play.NoErrors();
        }

        // ---- 22. Social

        [Fact]
        public void ConnectingAndSharingOnFacebookGiveTheirDiamondsOnceAndLikeUsOpensThePage() => Sandbox.Run(Social);

        static void Social()
        {
            Play.Start(Play.Veteran(0, 0, 1, 6));
            List<string> logs = new List<string>();
            // Every log message is kept, because opening the Like Us page shows only as the log
            // line that Application.OpenURL writes here.
            Application.logMessageReceived += (message, trace, type) => logs.Add(message);
            Home();
            GameObject upper = ms_PageController.self.MenuUpper.gameObject;
            // Connecting gives 5 diamonds and turns on automatic login. A second connect gives
            // nothing more.
            Play.Click(upper, "ConnectFacebook");
            Assert.Equal(5, GlobalVals.Diamonds);
            Assert.True(FB.IsLoggedIn);
            Assert.Equal(1, PlayerPrefs.GetInt("Social.FB.AutomaticLogin"));
            Play.Click(upper, "ConnectFacebook");
            Assert.Equal(5, GlobalVals.Diamonds);
            Play.Saved().GetProperty("Social.FB.Login", out bool connected);
            Assert.True(connected);

            // a unit's profile: manage, view, the unit, its profile, share
            Play.Click(ms_PageController.self.MenuLower.gameObject, "Menu_Manage");
            Play.Click(Play.Page("Manage"), "View");
            menScript_ViewUnits view = Play.Page("ViewUnits").GetComponentInChildren<menScript_ViewUnits>();
            Play.Until(() => view.uiObj_scrollViewContent.GetComponentsInChildren<ms_vu_unitButton>().Length > 0, "the units list");
            Play.Click(view.uiObj_scrollViewContent.GetComponentsInChildren<ms_vu_unitButton>()[0].button);
            Play.Click(view.PopUp_Unit.gameObject, "Profile");
            // Sharing a unit's profile gives 1 diamond, taking 5 to 6, and posts the unit's name.
            // A second share gives nothing.
            Play.Click(view.PopUp_Profile.gameObject, "ShareFacebook");
            Assert.Equal(6, GlobalVals.Diamonds);
            Assert.Equal(new[] { view.PopUp_Profile.Unit.Name }, FB.Shared);
            Play.Click(view.PopUp_Profile.gameObject, "ShareFacebook");
            Assert.Equal(6, GlobalVals.Diamonds);
            Assert.Equal(6, SavedInt("Diamonds"));
            Play.Saved().GetProperty("Social.FB.Share", out bool shared);
            Assert.True(shared);

            Play.Click(upper, "LikeUs");
            Assert.Contains("Application.OpenURL: http://facebook.com/", logs);
            Play.NoErrors();
        }

        [Fact]
        public void TheGameLogsInToFacebookAtStartOnlyIfItDidBefore()
        {
            Sandbox.Run(LoggedInBefore);
            Sandbox.Run(NeverLoggedIn);
        }

        static void LoggedInBefore()
        {
            string folder = Play.Veteran(0, 0, 1, 6);
            // The automatic login flag is set after the save is built and before start, so the
            // game logs in at start but grants no diamonds.
            PlayerPrefs.SetInt("Social.FB.AutomaticLogin", 1);
            Play.Start(folder);
            Assert.True(FB.IsLoggedIn);
            Assert.Equal(0, GlobalVals.Diamonds);
        }

        static void NeverLoggedIn()
        {
            // Without the flag the game stays logged out.
            Play.Start(Play.Veteran(0, 0, 1, 6));
            Assert.False(FB.IsLoggedIn);
        }

        // ---- 23. Register

        [Fact]
        public void TheRegisterButtonShowsOnlyForANameLongerThanTwoCharacters() => Sandbox.Run(Register);

        static void Register()
        {
            Play.Start(Play.Veteran(0, 0, 1, 6));
            Home();
            ms_PageController.self.ChangePageTo("NewUser");
            ms_Register register = Play.Page("NewUser").GetComponent<ms_Register>();
            // Each change of the name is followed by a tenth of a second so the page can update
            // the button. Two characters hide it, three show it, and an empty name hides it again.
            Play.Wait(0.1f);
            Assert.False(register.UIB_Register.activeSelf);
            register.loginStr.text = "Al";
            Play.Wait(0.1f);
            Assert.False(register.UIB_Register.activeSelf);
            register.loginStr.text = "Ali";
            Play.Wait(0.1f);
            Assert.True(register.UIB_Register.activeSelf);
            register.loginStr.text = "";
            Play.Wait(0.1f);
            Assert.False(register.UIB_Register.activeSelf);
            Play.NoErrors();
        }

        // ---- helpers

        /// <summary>The save of a player past the tutorial (monsters 1 and 6), with changes made to it.</summary>
        static string Veteran(int coins, int diamonds, Action<User> change)
        {
            string folder = Play.Veteran(coins, diamonds, 1, 6);
            User user = new User();
            // Reads the save Play.Veteran wrote under DatabaseManager.m_saveFileName, applies the
            // change, and writes it back under the same name.
            user.Load(DatabaseManager.m_saveFileName);
            change(user);
            user.Save(DatabaseManager.m_saveFileName);
            return folder;
        }

        static void Home()
        {
            Play.Until(() => ms_PageController.self.HomeScreen_Main.activeInHierarchy, "the home screen");
        }

        static int SavedInt(string name)
        {
            // A property the save lacks reads as 0, as DataTests shows for Level.
            Play.Saved().GetProperty(name, out int value);
            return value;
        }

        /// <summary>From the home screen: the world map, a main chapter and its mission's info, then Start (the ally choice).</summary>
        static void OpenMission(int chapter, int mission)
        {
            Play.Click(ms_PageController.self.HomeScreen_Main, "MenuLower/Menu_WorldMap");
            // chapter counts from 1 and indexes campaignMainButtons from 0. mission is the index
            // among the chapter's mission buttons, counted from 0.
            Play.Click(ms_BattleData.Instance.campaignMainButtons[chapter - 1].GetComponent<Button>());
            ms_Missions missions = menScript_mainMenu.self.uiObj_select_mission.GetComponent<ms_Missions>();
            Play.Click(missions.chapters.GetComponentInChildren<ms_MissionButton>().myButton);
            Play.Click(missions.missions.GetComponentsInChildren<ms_MissionButton>()[mission].myButton);
            Play.Click(missions.mainmission.startButton);
            Play.Until(() => ms_PageController.self.menuPage_selectAlly.activeInHierarchy, "the ally choice");
        }
    }
}
