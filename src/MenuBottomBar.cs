using System;
using UnityEngine;

/// <summary>
/// The menu's bar of options: the buttons under its pivot. A tap raises onOptionClicked.
/// </summary>
public class MenuBottomBar : MonoBehaviour
{
    public event Action<int, Transform> onOptionClicked;
    public Transform pivot;

    void Start()
    {
        for (int i = 0; i < pivot.childCount; i++)
        {
            int _idx = i;
            pivot.GetChild(i).GetComponent<BoundingBoxButton>().onTouch += (BoundingBoxButton _button) =>
            {
                if (onOptionClicked != null)
                {
                    onOptionClicked(_idx, _button.transform);
                }
            };
        }
    }

    public Transform GetItem(int _idx)
    {
        return pivot.GetChild(_idx);
    }
}
