/*
 * Ramps alpha over a duration in unscaled time: Fade arms it, and Update moves alpha up for FadeIn
 * or down for FadeOut, then idles.
 */
using System;
using UnityEngine;

/// <summary>
/// Fades the screen to black (FadeIn) or from black (FadeOut) and raises onFadeFinish at the end.
/// </summary>
public class Fader : MonoBehaviour
{
    public enum FadeType
    {
        FadeIn,
        FadeOut
    }

    public event Action<FadeType> onFadeFinish;
    public float alpha;
    private FadeType type;
    private float duration;
    /// <summary>
    /// Negative means idle: Update returns at once until Fade sets it to 0.
    /// </summary>
    private float time = -1;

    public void Fade(FadeType _type, float _duration)
    {
        type = _type;
        duration = _duration;
        time = 0;
        Debug.Log("Fade: " + _type);
    }

    void Update()
    {
        if (time < 0)
        {
            return;
        }
        time += Time.unscaledDeltaTime;
        float _t = Mathf.Clamp01(time / duration);
        alpha = type == FadeType.FadeIn ? _t : 1 - _t;
        if (_t >= 1)
        {
            // Reset before the event fires, so a handler may call Fade to start the next fade.
            time = -1;
            if (onFadeFinish != null)
            {
                onFadeFinish(type);
            }
        }
    }
}
