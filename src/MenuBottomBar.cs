using System;
using UnityEngine;

/// <summary>
/// The menu's bar of options. Each screen has its group of options under the pivot, and the bar shows
/// one group at a time; a tap on an option raises onOptionClicked with its index in the group.
/// </summary>
public class MenuBottomBar : MonoBehaviour
{
    public event Action<int, Transform> onOptionClicked;
    public Transform pivot;
    private Transform options;

    void Awake()
    {
        foreach (Transform _group in pivot)
        {
            for (int i = 0; i < _group.childCount; i++)
            {
                Wire(_group.GetChild(i).GetComponent<BoundingBoxButton>(), i);
            }
        }
    }

    private void Wire(BoundingBoxButton _option, int _idx)
    {
        _option.onTouch += (BoundingBoxButton _button) =>
        {
            if (onOptionClicked != null)
            {
                onOptionClicked(_idx, _button.transform);
            }
        };
    }

    /// <summary>
    /// Shows that group of options and hides the others.
    /// </summary>
    public void Show(Transform _options)
    {
        options = _options;
        foreach (Transform _group in pivot)
        {
            _group.gameObject.SetActive(_group == _options);
        }
    }

    /// <summary>
    /// Shows that group with one option per name, in order: its options are renamed, added as needed,
    /// and the ones left over hidden.
    /// </summary>
    public void Show(Transform _options, string[] _names)
    {
        Show(_options);
        for (int i = _options.childCount; i < _names.Length; i++)
        {
            GameObject _go = new GameObject();
            _go.transform.SetParent(_options, false);
            Wire(_go.AddComponent<BoundingBoxButton>(), i);
        }
        for (int i = 0; i < _options.childCount; i++)
        {
            _options.GetChild(i).gameObject.SetActive(i < _names.Length);
            _options.GetChild(i).name = i < _names.Length ? _names[i] : string.Empty;
        }
    }

    public Transform GetItem(int _idx)
    {
        return options.GetChild(_idx);
    }
}
