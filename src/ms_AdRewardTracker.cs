/*
 * Shows or hides the free-diamond video buttons from a next-reward time stored on the user
 * profile, checking every ten seconds while the main menu is active. Watching the video adds one
 * diamond, stores a new next-reward time FreeDiamondHourlyRate seconds ahead and saves the
 * profile.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ms_AdRewardTracker : MonoBehaviour
{
    DateTime rewardDate;

    public static ms_AdRewardTracker instance;
    public Text DiamondTimer;
    public Image FreeDiamondButton;
    public static TimeSpan TimeToNextDiamond;
    public Button PopInsufficient_FreeDiamond;
    public Button ShopFreeDiamondButton;

    IEnumerator Start()
    {
        instance = this;

        // Waits until the user is authenticated, the load screen is gone and the main menu state
        // is active before the first check.
        while (!DatabaseManager.UserAuthenticated || uiScript_LoadScreen.self.active
                || GlobalVals.currentGameState != GameState.MainMenu) { yield return null; }

        while (true)
        {
            if (GlobalVals.currentGameState == GameState.MainMenu)
            {
                if (DatabaseManager.currentUser.ContainsProperty("NextDiamondDateTime"))
                {
                    string dateTime;
                    DatabaseManager.currentUser.GetProperty("NextDiamondDateTime", out dateTime);
                    rewardDate = DateTime.Parse(dateTime);
                }
                else
                    rewardDate = ServerCommunication.CurrentDateTime;

                TimeToNextDiamond = rewardDate.Subtract(ServerCommunication.CurrentDateTime);

                // Available when the stored time has passed or lies more than one full rate
                // interval ahead; with a rate of 3600, a time 1800 seconds away keeps the buttons
                // hidden, while one 4000 seconds away shows them.
                if (TimeToNextDiamond.TotalHours <= 0 || TimeToNextDiamond.TotalSeconds > GlobalVals.FreeDiamondHourlyRate)
                {
                    GlobalVals.FreeDiamondAvailable = true;

                    // Availability alone does not show the buttons; a free video must also be
                    // ready.
                    if (AdsManager.IsFreeVideoAvailable)
                    {
                        PopInsufficient_FreeDiamond.interactable = true;
                        PopInsufficient_FreeDiamond.gameObject.SetActive(true);
                        ShopFreeDiamondButton.interactable = true;
                        ShopFreeDiamondButton.gameObject.SetActive(true);
                    }
                }
                else
                {
                    GlobalVals.FreeDiamondAvailable = false;
                    PopInsufficient_FreeDiamond.interactable = false;
                    PopInsufficient_FreeDiamond.gameObject.SetActive(false);
                    ShopFreeDiamondButton.interactable = false;
                    ShopFreeDiamondButton.gameObject.SetActive(false);
                }
            }

            yield return new WaitForSeconds(10);
        }
    }

    public void ShowFreeDiamondVideo()
    {
        AdsManager.Instance.ShowFreeVideo(() =>
        {
            GlobalVals.Diamonds++;
            SetNetFreeDiamondDateTime();
        });
    }

    public void SetNetFreeDiamondDateTime()
    {
        PopInsufficient_FreeDiamond.interactable = false;
        PopInsufficient_FreeDiamond.gameObject.SetActive(false);
        ShopFreeDiamondButton.interactable = false;
        ShopFreeDiamondButton.gameObject.SetActive(false);
        GlobalVals.FreeDiamondAvailable = false;

        // Stored as round-trip ISO text so DateTime.Parse in Start can read it back.
        DatabaseManager.currentUser.AddProperty("NextDiamondDateTime", ServerCommunication.CurrentDateTime.AddSeconds(GlobalVals.FreeDiamondHourlyRate).ToString("o"));

        SaveReward();
    }

    void SaveReward()
    {
        DatabaseManager.self.UpdateUserProfile();
    }
}
