/*
 * Popup whose ID names a boolean user property. HideForever sets that property to true. When
 * canShowAgain is set, Show reads the property, and if it is true it keeps the popup hidden and
 * sets ConfirmationChoice to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class menScript_Popup : MonoBehaviour {
    public string ID;
    public Text Message;
    public GameObject promptHide;
    public GameObject buttonNo;

    public void HideForever() {
        DatabaseManager.currentUser.AddProperty(ID, true);
    }

    public void Show(string id, string msg, bool canShowAgain, bool isQuestion) {
        ID = id;
        // The No button appears only for questions.
        if (!isQuestion) {
            buttonNo.SetActive(false);
        } else {
            buttonNo.SetActive(true);
        }
        Message.text = msg;
        if (canShowAgain) {
            promptHide.SetActive(true);
            bool hidePopup = false;
            DatabaseManager.currentUser.GetProperty(ID, out hidePopup);
            if (hidePopup) {
                gameObject.SetActive(false);
                GlobalVals.ConfirmationChoice = 1;
            } else {
                gameObject.SetActive(true);
            }
        } else {
            gameObject.SetActive(true);
            promptHide.SetActive(false);
        }
    }

    public void ClosePopup() {
        // Closing is ignored until the tutorial is complete; a close sets ConfirmationChoice to 0.
        if (!ConversationManager.TutorialCompleted) return;
        GlobalVals.ConfirmationChoice = 0;
        gameObject.SetActive(false);
    }

}
