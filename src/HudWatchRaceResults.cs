using UnityEngine;

/// <summary>
/// The HUD while watching a match's two ghosts: only a Skip button.
/// </summary>
public class HudWatchRaceResults : MonoBehaviour
{
    public BoundingBoxButton SkipButton;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
