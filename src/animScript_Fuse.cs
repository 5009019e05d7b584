/*
 * Plays a fusion sequence. It hides the listed objects and records each material mover's position,
 * then after 0.3 s enables every MoveTo from where it stands. Once the last one is disabled it
 * plays the fire animation, and 1.75 s later puts the materials back and shows the objects again.
 * animating stays true from Play until that point.
 */
using UnityEngine;
using System.Collections;

public class animScript_Fuse : MonoBehaviour {
    public static animScript_Fuse self;
    public static bool animating;

    public GameObject[] objectsToHide;
    public MoveTo[] MatMovemer;
    public GuiFade screenFlash;
    public Animator fuseAnimator;

    // Use this for initialization
    void Start() {
        self = this;
    }
    public void Play() {
        animating = true;
        StartCoroutine(DoAnim());
    }

    IEnumerator DoAnim() {
        menScript_mainMenu.self.PlayAudio(4);
        // Has five slots, so MatMovemer may hold at most five movers.
        Vector3[] resetPos = new Vector3[5];
        foreach (GameObject g in objectsToHide) g.SetActive(false);

        for (int i = 0; i < MatMovemer.Length; i++) {
            resetPos[i] = MatMovemer[i].transform.localPosition;
        }
        yield return new WaitForSeconds(0.3f);

        for (int i = 0; i < MatMovemer.Length; i++) {
            // The start point is taken fresh, so each move begins from the position recorded
            // above.
            MatMovemer[i].From = MatMovemer[i].transform.localPosition;
            MatMovemer[i].enabled = true;
        }

        // Only the last mover is watched; the sequence continues as soon as that component is
        // disabled, whatever the others are doing.
        while (MatMovemer[MatMovemer.Length - 1].enabled) {
            yield return null;
        }
        fuseAnimator.Play("fuseFireAnim");

        yield return new WaitForSeconds(1.75f);
        for (int i = 0; i < MatMovemer.Length; i++) {
            MatMovemer[i].transform.localPosition = resetPos[i];
        }
        foreach (GameObject g in objectsToHide) g.SetActive(true);

        animating = false;
    }
}
