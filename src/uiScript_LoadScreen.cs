/*
 * Loading overlay reached through the static self. Awake shows it right away with an empty label.
 * Show and Hide do nothing when the active flag already matches, and each stops the running
 * coroutine before starting its own. OnShow cycles the sprites at 10 frames per second until
 * stopped; OnHide plays them once, waits 0.2 s and deactivates the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class uiScript_LoadScreen : MonoBehaviour {
    public static uiScript_LoadScreen self;

    public bool active;
    public Image icon;
    public Sprite[] images;
    public Text Label;

    void Awake() {
        self = this;
        Show(string.Empty);
    }

    public void Show(string t) {
        if (active) return;
        Label.text = t;
        // The object is activated first, because a coroutine cannot start on an inactive
        // GameObject.
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(OnShow());
        active = true;

    }
    public void Hide() {
        if (!active) return;
        StopAllCoroutines();
        StartCoroutine(OnHide());
        active = false;
    }

    IEnumerator OnShow() {
        while (true) {
            for (int j = 0; j < 10; j++) {
                float frame = 0f;
                // With 6 images, indices 0 to 4 each show for about 0.1 s, so one pass takes about
                // half a second.
                while (frame < images.Length - 1) {
                    icon.sprite = images[(int)frame];
                    frame += Time.deltaTime * 10;
                    yield return null;
                }
            }
        }
    }

    IEnumerator OnHide() {
        float frame = 0f;
        while (frame < images.Length - 1) {
            icon.sprite = images[(int)frame];
            frame += Time.deltaTime * 10;
            yield return null;
        }
        // The object is deactivated only after the closing pass and this short pause.
        yield return new WaitForSeconds(0.2f);
        this.gameObject.SetActive(false);
    }
}
