using System;
using UnityEngine;

/// <summary>
/// A touch button. A tap raises onTouch unless a tutorial has disabled the button.
/// </summary>
public class BoundingBoxButton : MonoBehaviour
{
    public event Action<BoundingBoxButton> onTouch;
    public bool touchEnabled = true;

    public void Touch()
    {
        if (touchEnabled && onTouch != null)
        {
            onTouch(this);
        }
    }
}
