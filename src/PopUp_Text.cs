/*
 * Keeps a UI Text reference and stores the last message passed to Show in a private field.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUp_Text : MonoBehaviour {
    public Text Text;
    private string Msg;

    public void Show(string msg) {
        Msg = msg;
    }
}
