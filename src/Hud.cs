using UnityEngine;

/// <summary>
/// The race HUD: the time (its text is the TimePivot_anchor's), the place and laps anchors, the
/// pause and reset buttons and the steering wheel.
/// </summary>
public class Hud : MonoBehaviour
{
    public BoundingBoxButton pauseButton;
    public BoundingBoxButton resetButton;
    public Component wheel;
    public BravoText timeText;
    public float time;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetTime(float _raceTime)
    {
        time = _raceTime;
        timeText.SetText(((int)_raceTime / 60) + ":" + (_raceTime % 60).ToString("00.00"));
    }
}
