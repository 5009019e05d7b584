/*
 * Builds the daily login reward panel and pays out the current day's reward. DailyRewards.init
 * reads the day count from the user profile and fills up to five rewardDay slots with rows that
 * CSVMap loads from "dailyRewards". It then highlights the current day and ticks the days before
 * it. ClaimReward relies on the count that init stored: it adds that day's coins, diamonds and
 * stamina refills to the global totals, stores the server date plus one day as the next reward
 * date, advances the count and saves the profile.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class dailyRewardData
{
	public int Day;
	public int Coins;
	public int Diamonds;
	public int Stamina;
}

public class rewardDay : MonoBehaviour
{
	public dailyRewardData rewardData;

	public Text[] 	slotText;
	public Image[]	days;
	public Image	tick;
	public GameObject stamina;

	/// <summary>
	/// Both text slots are reset to "0" and the stamina icon is hidden first, so a reused slot
	/// shows only this row's nonzero rewards; slotText needs at least two entries.
	/// </summary>
	public void init()
	{
		this.stamina.SetActive(false);

		//Diable Texts
		for (int i = 0; i < 2; i++)		//2 indicates diamond text and coin text
			slotText[i].text = "0";

		//Then enable according
		if (this.rewardData.Coins > 0)
			slotText[0].text = this.rewardData.Coins+"";

		if (this.rewardData.Diamonds > 0)
			slotText[1].text = this.rewardData.Diamonds+"";

		if (this.rewardData.Stamina > 0)
			this.stamina.SetActive(true);
	}

	/// <summary>
	/// Marks the slot as today by switching from its first image to its second, so days needs at
	/// least two entries.
	/// </summary>
	public void SetCurrentDay()
	{
		days[0].enabled = false;
		days[1].enabled = true;								//Coming day reward is set
	}

	void Update(){
	}
}
public class DailyRewards : MonoBehaviour
{
	public static DailyRewards self;
	public GameObject ClaimButton;
	public Text RewardNotice;

	int _userRewardDay;
	public rewardDay[] rewardDays;

	public void init()
	{
		self = this;
		gameObject.SetActive(true);

		CSVMap _rewardsData = new CSVMap (typeof(dailyRewardData));
		ArrayList uiRewardData = _rewardsData.loadCsvFromFile ("dailyRewards");
		uiRewardData.RemoveAt(uiRewardData.Count-1);					//Removes the final entry which is a default value of every column

		int count = 0;
		int UIId = 0;

		DatabaseManager.currentUser.GetProperty("DaysLogged", out _userRewardDay);	//_userRewardDay indicates the days that you have been consecutively logging in

		RewardNotice.text = "You have logged in for "+_userRewardDay+" consecutive days."+"\n"+"Log In Daily for Bigger Bonuses";

		// Both branches put the row into the next slot, so the first five rows fill slots 0 to 4
		// in order.
		foreach (dailyRewardData cDay in uiRewardData)
		{
			if (count >= _userRewardDay)
			{
				rewardDays[UIId].rewardData = cDay;
				rewardDays[UIId].init();
				UIId ++;
				
				if (UIId > 4 )										//5 (Length of the UI class ) - 1
					break;
			}
			else													//For showing the x consecutive log in
			{
				rewardDays[UIId].rewardData = cDay;
				rewardDays[UIId].init();
				UIId ++;
				
				if (UIId > 4 )
					break;
			}

			count ++;
		}

		// With a count of 3, slot 2 gets the current-day highlight and slots 0 and 1 get ticks.
		if (_userRewardDay > 0)
			rewardDays[_userRewardDay-1].SetCurrentDay();

		for (int i = 0; i < _userRewardDay-1; i++)
		{
			rewardDays[i].tick.enabled = true;
		}
	}

	public void ClaimReward()
	{
		GlobalVals.CoinsFound		+= rewardDays[_userRewardDay-1].rewardData.Coins;	
		GlobalVals.Diamonds			+= rewardDays[_userRewardDay-1].rewardData.Diamonds;
		GlobalVals.StaminaRefills	+= rewardDays[_userRewardDay-1].rewardData.Stamina;
		DatabaseManager.currentUser.AddProperty("RewardDate", ServerCommunication.CurrentDateTime.AddDays(1).ToLongDateString());
		
		int DaysLogged;
		DatabaseManager.currentUser.GetProperty("DaysLogged", out DaysLogged);
		// The count wraps by the number of slots: with five slots, day 3 becomes 4 and day 5
		// becomes 1.
		DatabaseManager.currentUser.AddProperty("DaysLogged", DaysLogged % rewardDays.Length + 1);
		
		DatabaseManager.self.UpdateUserProfile();
		
		ClaimButton.SetActive(false);
	}
}
