using UnityEngine;

/// <summary>
/// The race HUD: time, place, laps, the pause and reset buttons and the steering wheel.
/// </summary>
public class Hud : MonoBehaviour
{
    public BoundingBoxButton pauseButton;
    public BoundingBoxButton resetButton;
    public Component wheel;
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
    }
}
