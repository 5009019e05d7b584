/*
 * Each enable plays the summon sound and shows the card, then shows the summon effect 0.75 s
 * later. After another 0.75 s it destroys its whole object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class animScript_Summoning : MonoBehaviour {
    public GameObject anmObj_card;
    public GameObject anmVfx_summon;
    public GuiFade screenFlash;

    private void OnEnable() {
        StartCoroutine(DoAnim());
    }

    IEnumerator DoAnim() {
        menScript_mainMenu.self.PlayAudio(6);
        anmObj_card.SetActive(true);
        yield return new WaitForSeconds(0.75f);
        anmVfx_summon.SetActive(true);
        yield return new WaitForSeconds(0.75f);
        // Destroying the object means each instance plays the sequence once.
        Destroy(gameObject);
    }
}
