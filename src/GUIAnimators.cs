/*
 * Small UI tween components, each animating one property of its own object: CanvasGroup alpha, a
 * curved path, Image fill, Image alpha, anchored position, scale or a random shake. Most share one
 * pattern. OnEnable snaps the property to its start value and starts a coroutine that waits Delay
 * seconds. Each frame it adds Time.deltaTime to the elapsed time, feeds elapsed/Duration through
 * an AnimationCurve and lerps between the end values. Rewind variants run the same curve from
 * Duration down to zero. When a run ends the component disables itself or restarts when looping,
 * so enabling it again replays the tween.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AlphaTo : MonoBehaviour
{
    /// <summary>
    /// When false, enabling does not start the fade; call Play instead.
    /// </summary>
    public bool playOnEnable = true;
    public bool loop;
    public bool disableAfter = true;

    /// <summary>
    /// True from the start of a fade or rewind, including its delay, until its last frame.
    /// </summary>
    public bool playing;

    public AnimationCurve Curve;

    public float Duration = 1f;
    public float From, To;
    public float Delay;
    private float _lerpStartTime;
    CanvasGroup cGroup;

    void OnEnable()
    {
        // Play and the coroutines use the CanvasGroup cached here, so the component must have been
        // enabled once before Play is called.
        cGroup = GetComponent<CanvasGroup>();

        if (playOnEnable)
        {
            ResetToBeginning();

            _lerpStartTime = Time.time;
            StartCoroutine(Fade());
        }
    }

    public void Play()
    {
        ResetToBeginning();

        _lerpStartTime = Time.time;
        StartCoroutine(Fade());
    }

    public void ResetToBeginning()
    {
        if (cGroup != null)
            cGroup.alpha = From;
    }

    public void RewindToBeginning()
    {
        StartCoroutine(RewindFade());
    }

    IEnumerator Fade()
    {
        playing = true;

        yield return new WaitForSeconds(Delay);

        float Perc = 0;

        // Elapsed time is added before evaluating, so the last frame samples the curve slightly
        // past 1: with Duration 1 and frames of 0.3 s it samples 0.3, 0.6, 0.9 and 1.2.
        while (Perc < Duration)
        {
            Perc += Time.deltaTime;
            cGroup.alpha = Mathf.Lerp(From, To, Curve.Evaluate(Perc / Duration));

            yield return null;
        }

        playing = false;

        // A loop starts a fresh coroutine, so Delay is waited again before every cycle.
        if (loop)
        {
            StartCoroutine(Fade());
        }
        else if (disableAfter)
            this.enabled = false;
    }

    IEnumerator RewindFade()
    {
        playing = true;

        yield return new WaitForSeconds(Delay);

        // Runs the same curve backwards from Duration to zero, so alpha moves from the To side
        // back towards From.
        float Perc = Duration;

        while (Perc > 0)
        {
            Perc -= Time.deltaTime;
            cGroup.alpha = Mathf.Lerp(From, To, Curve.Evaluate(Perc / Duration));

            yield return null;
        }

        playing = false;

        if (loop)
        {
            StartCoroutine(RewindFade());
        }
        else if (disableAfter)
            this.enabled = false;
    }
}

public class CurveTo : MonoBehaviour
{
    public Transform StartTrans, EndTrans;

    public AnimationCurve CurveX, CurveY, CurveZ;

    public float Duration = 1f;
    private float _lerpStartTime;

    Vector3 StartPos, EndPos;

    /// <summary>
    /// Start and end points are copied from StartTrans and EndTrans at enable time; later moves of
    /// those transforms are not followed.
    /// </summary>
    void OnEnable()
    {
        StartPos = StartTrans.localPosition;
        transform.localPosition = StartPos;

        EndPos = EndTrans.localPosition;

        _lerpStartTime = Time.time;
        StartCoroutine(Move());
    }

    public void ResetToBeginning()
    {
        transform.localPosition = StartPos;
    }

    IEnumerator Move()
    {
        float Perc = 0;
        Vector3 endPos = Vector3.zero;

        // Unlike the other tweens, progress here is a 0-to-1 fraction from Time.time since
        // enabling rather than summed deltaTime, and the component always disables itself at the
        // end.
        while (Perc < 1)
        {
            float timeSinceStarted = Time.time - _lerpStartTime;
            Perc = timeSinceStarted / Duration;

            // The X and Y curves offset the end point while the Z curve drives the blend: at Perc
            // 0.5 with CurveX giving 2 and CurveZ giving 0.5, the object sits halfway towards an
            // end point shifted 2 along x.
            endPos = EndPos;
            endPos.x += CurveX.Evaluate(Perc);
            endPos.y += CurveY.Evaluate(Perc);

            transform.localPosition = Vector3.Lerp(StartPos, endPos, CurveZ.Evaluate(Perc));

            yield return null;
        }

        this.enabled = false;
    }
}

public class FillTo : MonoBehaviour
{
    public bool disableAfter = true;

    public AnimationCurve Curve;

    public float Duration = 1f;
    public float From, To;
    public float Delay;
    private float _lerpStartTime;
    Image image;

    void OnEnable()
    {
        image = GetComponent<Image>();
        ResetToBeginning();

        _lerpStartTime = Time.time;
        StartCoroutine(Fill());
    }

    /// <summary>
    /// Uses the Image cached in OnEnable.
    /// </summary>
    public void ResetToBeginning()
    {
        image.fillAmount = From;
    }

    public void RewindToBeginning()
    {
        StartCoroutine(RewindFill());
    }

    IEnumerator Fill()
    {
        yield return new WaitForSeconds(Delay);

        float Perc = 0;

        while (Perc < Duration)
        {
            Perc += Time.deltaTime;
            image.fillAmount = Mathf.Lerp(From, To, Curve.Evaluate(Perc / Duration));

            yield return null;
        }

        if (disableAfter)
        this.enabled = false;
    }

    IEnumerator RewindFill()
    {
        yield return new WaitForSeconds(Delay);

        float Perc = Duration;

        while (Perc > 0)
        {
            Perc -= Time.deltaTime;
            image.fillAmount = Mathf.Lerp(From, To, Curve.Evaluate(Perc / Duration));

            yield return null;
        }

        if (disableAfter)
            this.enabled = false;
    }
}

public class GuiFade : MonoBehaviour
{
    public bool disableAfter = true;
    public bool hideImageAfter;

    public float Duration = 1f;
    public float Delay;
    public AnimationCurve Curve;
    Image img;

    void OnEnable()
    {
        img = GetComponent<Image>();
        // Turns the Image back on, since hideImageAfter may have hidden it at the end of an
        // earlier run.
        img.enabled = true;
        ResetToBeginning();
        StartCoroutine(Fade());
    }

    /// <summary>
    /// Sets alpha to the curve's value at 0; in this tween the curve output is the alpha itself,
    /// with no From/To lerp, and the colour channels are kept.
    /// </summary>
    public void ResetToBeginning()
    {
        Color col = img.color;
        img.color = new Color(col.r, col.g, col.b, Curve.Evaluate(0));
    }

    public void RewindToBeginning()
    {
        StartCoroutine(RewindFade());
    }

    IEnumerator Fade()
    {
        yield return new WaitForSeconds(Delay);

        float t = 0;
        // The colour is captured once after the delay, so any RGB change made during the fade is
        // overwritten each frame.
        Color tmp = img.color;

        while (t < Duration)
        {
            t += Time.deltaTime;
            img.color = new Color(tmp.r, tmp.g, tmp.b, Curve.Evaluate(t / Duration));

            yield return null;
        }

        if (hideImageAfter)
            img.enabled = false;

        if (disableAfter)
            this.enabled = false;
    }

    IEnumerator RewindFade()
    {
        yield return new WaitForSeconds(Delay);

        float t = Duration;
        Color tmp = img.color;

        while (t > 0)
        {
            t -= Time.deltaTime;
            img.color = new Color(tmp.r, tmp.g, tmp.b, Curve.Evaluate(t / Duration));

            yield return null;
        }

        if (hideImageAfter)
            img.enabled = false;

        if (disableAfter)
            this.enabled = false;
    }
}

public class MoveTo : MonoBehaviour
{
    public bool disableAfter = true;

    public AnimationCurve Curve;

    public float Duration = 1f;
    public Vector3 From, To;
    public float Delay;
    private float _lerpStartTime;

    void OnEnable()
    {
        ResetToBeginning();

        _lerpStartTime = Time.time;
        StartCoroutine(Move());
    }

    public void ResetToBeginning()
    {
        transform.localPosition = From;
    }

    public void RewindToBeginning()
    {
        StartCoroutine(RewindMove());
    }

    IEnumerator Move()
    {
        yield return new WaitForSeconds(Delay);

        RectTransform transf = GetComponent<RectTransform>();

        float Perc = 0;

        while (Perc < Duration)
        {
            Perc += Time.deltaTime;
            // The Vector3 result is converted to the Vector2 anchoredPosition, so z in From and To
            // is dropped; ResetToBeginning writes localPosition instead.
            transf.anchoredPosition = Vector3.Lerp(From, To, Curve.Evaluate(Perc / Duration));

            yield return null;
        }

        if (disableAfter)
            this.enabled = false;
    }

    IEnumerator RewindMove()
    {
        yield return new WaitForSeconds(Delay);

        RectTransform transf = GetComponent<RectTransform>();

        float Perc = Duration;

        while (Perc > 0)
        {
            Perc -= Time.deltaTime;
            transf.anchoredPosition = Vector3.Lerp(From, To, Curve.Evaluate(Perc / Duration));

            yield return null;
        }

        if (disableAfter)
            this.enabled = false;
    }
}

public class ScaleTo : MonoBehaviour
{
    public bool loop;
    public bool disableAfter = true;
    public bool autoReset = true;

    public AnimationCurve Curve;

    public float Duration = 1f;
    public float Delay;
    public Vector3 StartScale, EndScale;
    private float _lerpStartTime;

    void OnEnable()
    {
        ResetToBeginning();

        StartCoroutine(Scale());
    }

	/// <summary>
	/// Stops every running tween on disable. With autoReset and disableAfter on and loop off, the
	/// scale snaps back to StartScale as soon as a run finishes, because the run disables the
	/// component.
	/// </summary>
	void OnDisable() {
		if( autoReset ) ResetToBeginning();
        StopAllCoroutines();
	}

    public void ResetToBeginning()
    {
        transform.localScale = StartScale;
    }

    public void RewindToBeginning()
    {
        StartCoroutine(RewindScale());
    }

    IEnumerator Scale()
    {
        yield return new WaitForSeconds(Delay);

        _lerpStartTime = Time.time;

        float Perc = 0;

        while (Perc < Duration)
        {
            Perc += Time.deltaTime;
            transform.localScale = Vector3.Lerp(StartScale, EndScale, Curve.Evaluate(Perc / Duration));

            yield return null;
        }

        if (loop)
        {
            StartCoroutine(Scale());
        }
        else if (disableAfter)
            this.enabled = false;
    }

    IEnumerator RewindScale()
    {
        yield return new WaitForSeconds(Delay);

        _lerpStartTime = Time.time;

        float Perc = Duration;

        while (Perc > 0)
        {
            Perc -= Time.deltaTime;
            transform.localScale = Vector3.Lerp(StartScale, EndScale, Curve.Evaluate(Perc / Duration));

            yield return null;
        }

        if (loop)
        {
            StartCoroutine(RewindScale());
        }
        else if (disableAfter)
            this.enabled = false;
    }
}

public class ShakeFor : MonoBehaviour
{
    public float Duration = 1f;
    public float Amplitude = 1f;
    private float _lerpStartTime;

    Vector3 StartPos;

    void OnEnable()
    {
        StartPos = transform.localPosition;

        _lerpStartTime = Time.time;
        StartCoroutine(Shake());
    }

    public void ResetToBeginning()
    {
        transform.localPosition = StartPos;
    }

    /// <summary>
    /// Each frame the object jumps to a random point within Amplitude of the position captured at
    /// enable time. The last frame leaves it offset, and ResetToBeginning puts it back on that
    /// start position.
    /// </summary>
    IEnumerator Shake()
    {
        float Perc = Duration;

        while (Perc > 0)
        {
            transform.localPosition = StartPos + Random.insideUnitSphere * Amplitude;
            Perc -= Time.deltaTime;

            yield return null;
        }

        this.enabled = false;
    }
}
