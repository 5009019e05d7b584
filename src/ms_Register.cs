/*
 * Every frame, the register button is shown only when the login text has at least three
 * characters.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class ms_Register : MonoBehaviour
{
    public Text loginStr;
    public GameObject UIB_Register;

    void Update()
    {
        if (loginStr.text.Length > 2)
            UIB_Register.SetActive(true);
        else
            UIB_Register.SetActive(false);
    }
}
