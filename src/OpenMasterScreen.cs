/*
 * Opens the master screen through menScript_switchMenu after marking its panel as showing the
 * current master; does nothing until the tutorial is completed.
 */
using UnityEngine;

public class OpenMasterScreen : MonoBehaviour {

	public GameObject screen;

	public void OpenScreen()
	{
		if (!ConversationManager.TutorialCompleted) return;

		screen.GetComponent<ms_master_panel> ().isCurrentMaster = true;
		GetComponent<menScript_switchMenu> ().menuToEnable = screen;
		GetComponent<menScript_switchMenu> ().Switch ();
	}
}
