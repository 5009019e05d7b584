/*
 * Shows a timed banner. init caches the text's original colour once, then shows the object and
 * starts the effect. The background fills from the left by 0.05 per frame, about twenty frames.
 * The text then appears and GAME_isPaused is set. After Lifetime seconds the pause is lifted,
 * unless EnableOnEnd exists, which is shown instead and leaves the pause set. The background then
 * empties from the right and the object hides.
 */
using System.Collections;
using UnityEngine;

public class ms_helper_Banner : MonoBehaviour
{
    public GameObject EnableOnEnd;
    private bool initialized = false;
    public UnityEngine.UI.Text uiText;

    private Color defaultColor;

    public UnityEngine.UI.Image background;
    public float Lifetime = 1f;

    void Start()
    {

    }

    public void init(string s)
    {
        if (!initialized)
        {
            defaultColor = uiText.color;
            initialized = true;
        }

        uiText.text = s;
        uiText.enabled = false;
        gameObject.SetActive(true);
        StartCoroutine(ShowEffect());
    }

    private IEnumerator ShowEffect()
    {
        background.fillOrigin = (int)UnityEngine.UI.Image.OriginHorizontal.Left;
        while (background.fillAmount < 1f)
        {
            background.fillAmount += 0.05f;
            yield return null;
        }

        uiText.enabled = true;
        uiText.color = defaultColor;
        GlobalVals.GAME_isPaused = true;
        StartCoroutine(Disable());
    }

    private IEnumerator Disable()
    {
        yield return new WaitForSeconds(Lifetime);
        if (EnableOnEnd == null)
        {
            GlobalVals.GAME_isPaused = false;
        }
        else
        {
            EnableOnEnd.SetActive(true);
        }

        uiText.enabled = false;
        background.fillOrigin = (int)UnityEngine.UI.Image.OriginHorizontal.Right;
        while (background.fillAmount > 0f)
        {
            background.fillAmount -= 0.05f;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
