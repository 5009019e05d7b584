/*
 * Opens a fixed page address in the system browser when called from the UI.
 */
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    private string _officialFBlink = "http://facebook.com/";

    public void LikeUsOnFacebook()
    {
        Application.OpenURL(_officialFBlink);
    }
}
