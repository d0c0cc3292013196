using UnityEngine;

/// <summary>
/// A popup: an object named PopUp with its text and one child button per option. A button closes
/// the popup and then runs its callback.
/// </summary>
public class TRN2PopUp : MonoBehaviour
{
    public delegate void OnPopUpDismissed();

    public string text;

    public static T Show<T>(string _text, params object[] _buttons) where T : TRN2PopUp
    {
        GameObject _go = new GameObject("PopUp");
        T _popUp = _go.AddComponent<T>();
        _popUp.text = _text;
        string _names = string.Empty;
        for (int i = 0; i < _buttons.Length; i += 2)
        {
            OnPopUpDismissed _onDismissed = (OnPopUpDismissed)_buttons[i + 1];
            BoundingBoxButton _button = new GameObject((string)_buttons[i]).AddComponent<BoundingBoxButton>();
            _button.transform.SetParent(_go.transform, false);
            _button.onTouch += (BoundingBoxButton _b) =>
            {
                Destroy(_go);
                _onDismissed();
            };
            _names += " [" + _buttons[i] + "]";
        }
        Debug.Log("PopUp: " + _text + _names);
        return _popUp;
    }
}
