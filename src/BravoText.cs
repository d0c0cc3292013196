/*
 * Keeps a label's string: SetText stores the string as given, while SetKey stores the text the
 * LocalizationManager returns for a key.
 */
using UnityEngine;

/// <summary>
/// A text label.
/// </summary>
public class BravoText : MonoBehaviour
{
    public string text = string.Empty;

    public void SetText(string _text)
    {
        text = _text;
    }

    public void SetKey(string _key)
    {
        text = LocalizationManager.getInstance().GetText(_key);
    }

    public string GetText()
    {
        return text;
    }
}
