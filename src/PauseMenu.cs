using System;
using UnityEngine;

/// <summary>
/// The pause menu. There is no animation to play here: the closing one ends at once and raises
/// onPauseAnimFinished.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public event Action onPauseAnimFinished;
    public BoundingBoxButton resumeButton;
    public BoundingBoxButton exitButton;
    public BoundingBoxButton retryButton;
    public ToggleBoundingboxButton toggleControlButton;
    public ToggleBoundingboxButton toggleWheelPosition;
    public ToggleBoundingboxButton toggleWheelSize;
    public ToggleBoundingboxButton toggleLanguageButton;
    public Component fxVolumeSlider;
    public Component musicVolumeSlider;

    public void PlayPauseAnimIn()
    {
        gameObject.SetActive(true);
    }

    public void PlayPauseAnimOut()
    {
        gameObject.SetActive(false);
        if (onPauseAnimFinished != null)
        {
            onPauseAnimFinished();
        }
    }
}
