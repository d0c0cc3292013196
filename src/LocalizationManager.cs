using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, from Resources/texts.json; a key with no text is given back as it is.
/// </summary>
public class LocalizationManager
{
    private static LocalizationManager instance;
    private Dictionary<string, string> texts;

    public static LocalizationManager getInstance()
    {
        if (instance == null)
        {
            instance = new LocalizationManager();
            instance.texts = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>>(Resources.Load<TextAsset>("texts").text);
        }
        return instance;
    }

    public string GetText(string _key)
    {
        string _text;
        return texts.TryGetValue(_key, out _text) ? _text : _key;
    }
}
