/*
 * Tracks stamina that refills over time. Start waits for login and the main menu state, credits
 * stamina for the time since the saved LastStaminaUpdateTime, and saves. The UpdateStamina
 * coroutine, started there and restarted on enable, adds stamina in ten-minute steps while in the
 * main menu and updates the bar and label. SaveStamina stores the value, schedules a full-stamina
 * notification when below maximum and pushes the profile. Other methods refill, deduct or buy
 * stamina.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class ms_StaminaTracker : MonoBehaviour {

	/// <summary>
	/// Grows with level: level 10 gives 45 + 20 = 65.
	/// </summary>
	public static int MaxStamina 
	{
		get
		{
			return DefaultStamina + (GlobalVals.Level*2);
		}
	}
	public static int CurrentStamina = 45;
	public static int DefaultStamina = 45;

	/// <summary>
	/// Fraction of maximum stamina gained per recharge step.
	/// </summary>
	public const float StaminaRechargeRate = 0.075f;
	public Image StaminaBar;
	public Sprite[] StaminaImages;

	public GameObject uiPopup_Stamina;
	public GameObject uiPop_Restored;
	public Text uiLabel_Stamina;
    /// <summary>
    /// Minutes per recharge step.
    /// </summary>
    private int m_minToRecharge = 10;
    private Coroutine m_updateStamina;

	/// <summary>
	/// Truncated: a maximum of 65 gives (int)4.875 = 4, and 45 gives (int)3.375 = 3.
	/// </summary>
	private int GetStamina()
	{
		return (int)(StaminaRechargeRate * MaxStamina);
	}

	public static ms_StaminaTracker Instance;

	private IEnumerator Start () {

		Instance = this;
		while (!DatabaseManager.UserAuthenticated)
			yield return null;

		while (GlobalVals.currentGameState != GameState.MainMenu)
			yield return null;
		
		// Defaults to now when no usable saved date is found.
		System.DateTime lastDate = ServerCommunication.CurrentDateTime;	 
		// Three cases: no stored stamina starts full; stamina without a timestamp is loaded
		// unchanged; with both, time spent away is credited.
		if (!DatabaseManager.currentUser.ContainsProperty("Stamina")){
			CurrentStamina = MaxStamina;
		}
		else if (!DatabaseManager.currentUser.ContainsProperty("LastStaminaUpdateTime"))
			DatabaseManager.currentUser.GetProperty("Stamina" , out CurrentStamina);
		else
		{
			bool staminaGained = false;
			DatabaseManager.currentUser.GetProperty("Stamina" , out CurrentStamina);
			string rewardDateString;
			DatabaseManager.currentUser.GetProperty("LastStaminaUpdateTime" , out rewardDateString);
			// Shorter strings are not parsed and now is kept, so no time is credited.
			if(rewardDateString.Length >= 3)
				lastDate = System.DateTime.Parse(rewardDateString);
			else
				Debug.LogWarning("Bad Date format");
			System.TimeSpan difference = ServerCommunication.CurrentDateTime.Subtract(lastDate);
			double TotalMinutes = difference.TotalMinutes;
			// A saved time later than server time is counted as the absolute gap.
			if (TotalMinutes < 0)
			{
				TotalMinutes *= -1;
				Debug.LogWarning("Bad Date minutes: " + lastDate.ToLongTimeString());
			}
			
			// One step per full ten minutes, capped at the maximum, with one frame yielded per
			// step. Example: 35 minutes at a maximum of 45 gives three steps of 3, adding 9.
			while (TotalMinutes >= m_minToRecharge){
				staminaGained = true;
				CurrentStamina +=  GetStamina();
				if (CurrentStamina > MaxStamina){
					CurrentStamina = MaxStamina;
					break;
				}
				TotalMinutes -= m_minToRecharge;
				yield return null;
			}
			
			// The timestamp moves to now only when stamina was gained, and the remainder under ten
			// minutes is not carried over; with no gain, the old timestamp stays and partial time
			// keeps counting.
			if(staminaGained)
			{
				lastDate = ServerCommunication.CurrentDateTime;
				DatabaseManager.currentUser.AddProperty("LastStaminaUpdateTime" , ServerCommunication.CurrentDateTime.ToString("o"));
			}
		}
		
		SaveStamina();
		// Keeps only one UpdateStamina coroutine running.
		if (m_updateStamina != null)
			StopCoroutine (m_updateStamina);
		m_updateStamina = StartCoroutine (UpdateStamina(lastDate));
	}

	void OnEnable()
	{
		// Instance is set in Start, so a first enable before Start skips this; later enables
		// restart the loop from the saved timestamp.
		if (Instance != null)
		{
			System.DateTime lastDate = ServerCommunication.CurrentDateTime;
			string timeString;
			DatabaseManager.currentUser.GetProperty("LastStaminaUpdateTime" , out timeString);
			if(timeString.Length >= 3)
				lastDate = System.DateTime.Parse(timeString);
			
			if (m_updateStamina != null)
				StopCoroutine (m_updateStamina);
			m_updateStamina = StartCoroutine (UpdateStamina(lastDate));
		}
	}

	void SaveStamina()
	{
		DatabaseManager.currentUser.AddProperty ("Stamina" , CurrentStamina);
        if (CurrentStamina < MaxStamina)
        {
            // Seconds until full: steps rounded up, times 600. Example: maximum 45, current 40,
            // step 3 gives (5+3-1)/3 = 2 steps, so 1200 seconds.
            NotificationManager.self.SetStaminaFullNotification((MaxStamina - CurrentStamina + GetStamina() - 1) / GetStamina() * m_minToRecharge * 60);
        }
		DatabaseManager.self.UpdateUserProfile ();
	}

	IEnumerator UpdateStamina(System.DateTime date) {

		System.DateTime oldDate = date;

	    // Loops forever, checking once per second, but acts only in the main menu state.
	    while(true){

			if (GlobalVals.currentGameState == GameState.MainMenu)
			{
				System.TimeSpan difference = ServerCommunication.CurrentDateTime.Subtract(oldDate);
				if(difference.TotalMinutes >= m_minToRecharge)
				{
					// Adds one step per whole ten minutes elapsed and stops early at the maximum.
					for(int i=m_minToRecharge; i<=(int)difference.TotalMinutes; i += m_minToRecharge)
					{
						CurrentStamina +=  GetStamina();
						if(CurrentStamina > MaxStamina){
							CurrentStamina = MaxStamina;
							break;
						}		
					}
					// Advances oldDate by whole steps only; for example, after 23 minutes it moves
					// 20, and the 3 left over count toward the next check.
					oldDate = oldDate.AddMinutes((int)difference.TotalMinutes / m_minToRecharge * m_minToRecharge);
					DatabaseManager.currentUser.AddProperty("LastStaminaUpdateTime" , oldDate.ToString("o"));
					SaveStamina ();
				}
				
				StaminaBar.fillAmount = (float)CurrentStamina / (float)MaxStamina;
				uiLabel_Stamina.text = CurrentStamina + " / "+ MaxStamina;
			}

			yield return new WaitForSeconds(1);
		}
	}

	public void RestoreStamina()
	{
		CurrentStamina = MaxStamina;
		SaveStamina ();
	}

	public void RestoreStaminaTwo()
	{
		CurrentStamina = MaxStamina;
		SaveStamina ();
		uiPopup_Stamina.SetActive (false);
		uiPop_Restored.SetActive (true);
	}

   /// <summary>
   /// Subtracts and saves at once, which also reschedules the full-stamina notification.
   /// </summary>
   public void DeductStamina(int value)
   {
       CurrentStamina-= value;
       SaveStamina();
   }

    public void CloseStaminaPopup()
    {
		uiPopup_Stamina.SetActive (false);
    }

	/// <summary>
	/// Costs one diamond when at least one is held and writes stamina directly rather than through
	/// SaveStamina; the popup closes in both cases.
	/// </summary>
	public  void BuyStamina()
	{
		if (GlobalVals.Diamonds > 0) {
			CurrentStamina = MaxStamina;
			DatabaseManager.currentUser.AddProperty ("Stamina" , MaxStamina);
			GlobalVals.Diamonds -= 1;
			GoogleAnalyticsV4.instance.LogEvent ("Diamonds", "Spent", "Stamina Refill", 1);
			DatabaseManager.self.UpdateUserProfile ();
			uiPop_Restored.SetActive (true);
		} else
			menScript_mainMenu.self.OnInsufficientDiamonds ();

		CloseStaminaPopup ();
	}

	/// <summary>
	/// Relies on Instance, which is set in Start.
	/// </summary>
	public static void ShowPopup()
	{
		Instance.uiPopup_Stamina.SetActive(true); 
	}
}
