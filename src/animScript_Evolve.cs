/*
 * Plays a timed evolve sequence. It hides the menus and listed objects and shows the base avatar,
 * starts the effect at 0.5 s, swaps to the evolved sprite at 1.5 s, and hides the avatar at 3.5 s
 * before restoring everything. The static animating flag stays true for the whole run; self is set
 * in Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class animScript_Evolve : MonoBehaviour {
    public static animScript_Evolve self;
    public static bool animating;

    public GameObject[] objectsToHide;
    public int Pieces;
    public Image Avatar;
    public Sprite avatar_base;
    public Sprite avatar_evolve;

    public Animator evolveEffect;

    // Use this for initialization
    void Start() {
        self = this;
    }
    public void Play() {
        animating = true;
        StartCoroutine(DoAnim());
        Avatar.enabled = true;
        Avatar.sprite = avatar_base;
    }

    IEnumerator DoAnim() {
        menScript_mainMenu.self.PlayAudio(5);
        ms_PageController.self.HideMenus(true);
        foreach (GameObject g in objectsToHide) g.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        evolveEffect.Play("EvolveUnitEffect");

        // Waits are cumulative, so the sprite swap happens 1.5 s after Play.
        yield return new WaitForSeconds(1f);
        Avatar.sprite = avatar_evolve;
        yield return new WaitForSeconds(2f);
        Avatar.enabled = false;

        foreach (GameObject g in objectsToHide) g.SetActive(true);
        ms_PageController.self.ShowMenus(true);
        animating = false;
    }

}
