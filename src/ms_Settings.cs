/*
 * Holds notification and volume settings in static fields updated from UI controls. Music volume
 * is read from and written to the user property "Music.Volume" and applied to the main menu
 * AudioSource. A screen view is logged each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ms_Settings : MonoBehaviour {

	public static bool notif_skill = true;
	public static bool notif_general = true;
	/// <summary>
	/// In this class, only music volume is written to the user profile; sound volume and the
	/// notification flags stay in memory.
	/// </summary>
	public static float vol_sound = 1.0f;
	public static float vol_music = 1.0f;

	void Start () {
		
		DatabaseManager.currentUser.GetProperty("Music.Volume", out vol_music);
	}

	void OnEnable()
	{
		GoogleAnalyticsV4.instance.LogScreen("Options Screen");
	}

	
	public void Toggle_notif_skill (Toggle t)
	{
		notif_skill = t.isOn;
	}

	public void Toggle_notif_general (Toggle t)
	{
		notif_general = t.isOn;
	}
	
	public void UpdateVolume_Sound (Slider s)
	{
		vol_sound = s.value;
	}

	public void UpdateVolume_Music (Slider s)
	{
		vol_music = s.value;
		
		menScript_mainMenu.self.GetComponent<AudioSource>().volume = vol_music;
		DatabaseManager.currentUser.AddProperty("Music.Volume", vol_music);
	}
}
