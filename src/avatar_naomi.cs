/*
 * Drives a sprite-sheet avatar. init slides it into place, and Update shows the current sprite set
 * at 10 frames per second. After the last frame is reached, each frame it restarts with chance 1
 * in repeatRandomRange. SetState picks the set to show; with once set, it plays that set through
 * and then returns to the previous one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class avatar_naomi : MonoBehaviour {
    public int repeatRandomRange;
    public avatar_state currentState;
    public bool initialized;

    private RectTransform rectTrans;
    private Vector3 Position;

    private Sprite[] CurrentState;
    public Sprite[] Blinking;
    public Sprite[] Smiling;
    public Sprite[] Shouting;
    public Sprite[] Winking;

    public Image Avatar;

    float frame;

    public void init(Vector2 pos) {
        if (GameManager.self != null) GameManager.self.Overly_BoardFader.Show();
        // Both calls pass once as false, so no return coroutine starts, and the second call leaves
        // smiling as the set.
        SetState(avatar_state.blinking, 60, false);
        SetState(avatar_state.smiling, 60, false);

        Position = new Vector3(pos.x, pos.y, 0);
        initialized = false;
        rectTrans = GetComponent<RectTransform>();
        // The y value is set at once and x is kept, so the coroutine slides the avatar sideways to
        // pos.x at 1500 units per second.
        rectTrans.anchoredPosition3D = new Vector3(rectTrans.anchoredPosition.x, pos.y, 0);
        gameObject.SetActive(true);
        StartCoroutine(customUpdate());
    }

    IEnumerator customUpdate() {
        while (rectTrans.anchoredPosition3D != Position) {
            rectTrans.anchoredPosition3D = Vector3.MoveTowards(rectTrans.anchoredPosition3D, Position, Time.deltaTime * 1500f);
            yield return null;
        }
        initialized = true;

    }

    public void SetState(avatar_state state, int repeatRange, bool once) {
        frame = 0;
        repeatRandomRange = repeatRange;
        if (once) {
            // This also stops a slide still in progress from init, and initialized then stays
            // false.
            StopAllCoroutines();
            // The set passed here is the one active before the switch below, so it is the state to
            // return to.
            StartCoroutine(ReturnToLastState(CurrentState));
        }

        switch (state) {
            case avatar_state.blinking: CurrentState = Blinking; break;
            case avatar_state.smiling: CurrentState = Smiling; break;
            case avatar_state.shouting: CurrentState = Shouting; break;
            case avatar_state.winking: CurrentState = Winking; break;
        }
    }

    IEnumerator ReturnToLastState(Sprite[] lastState) {
        while (frame < CurrentState.Length - 1) {
            yield return null;
        }
        frame = 0;
        CurrentState = lastState;
    }

    private void Update() {


        Avatar.sprite = CurrentState[(int)frame];
        // With 5 sprites the last index is 4, reached after 0.4 s; the cast to int picks the
        // sprite shown.
        frame = Mathf.MoveTowards(frame, CurrentState.Length - 1, Time.deltaTime * 10);
        if (frame >= CurrentState.Length - 1) {
            // With a range of 60, each frame at the end has a 1 in 60 chance of starting the set
            // again.
            if (Random.Range(0, repeatRandomRange) == 0)
                frame = 0;
        }
    }
}
