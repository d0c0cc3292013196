/*
 * Fetches a JSON object of settings over HTTP and keeps it as a key-to-element map that the
 * getters read back as text. Initialize must succeed first; until then, or after a failed parse,
 * the map is empty and every getter returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// The remote game configuration: a JSON object fetched from the URL in the GAME_SETTINGS_URL
/// setting.
/// </summary>
public static class TweaksManager
{
    private static Dictionary<string, JsonElement> config = new Dictionary<string, JsonElement>();

    public static void Initialize(Action _onSuccess, Action<string> _onError)
    {
        string _url = Environment.GetEnvironmentVariable("GAME_SETTINGS_URL");
        // With no URL set, no request is made and only the error callback runs.
        if (string.IsNullOrEmpty(_url))
        {
            _onError("no settings URL");
            return;
        }
        HTTPRequest.DoRequest(new HTTP.Request("GET", _url), (HTTP.Request _r) =>
        {
            config = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, JsonElement>>(_r.response.Text);
            // A null parse result leaves an empty map, so settings from an earlier load are
            // dropped too.
            if (config == null)
            {
                config = new Dictionary<string, JsonElement>();
                _onError("bad settings");
                return;
            }
            _onSuccess();
        }, (int _status, int _code, string _message) => { _onError(_status + " " + _message); });
    }

    /// <summary>
    /// Strings come back without their quotes; numbers, booleans, objects and arrays come back as
    /// raw JSON, so 3 gives "3".
    /// </summary>
    private static string ToText(JsonElement _e)
    {
        return _e.ValueKind == JsonValueKind.String ? _e.GetString() : _e.GetRawText();
    }

    public static string GetGameConfigurationValue(string _key)
    {
        JsonElement _e;
        return config.TryGetValue(_key, out _e) ? ToText(_e) : null;
    }

    public static ArrayList GetGameConfigurationArray(string _key)
    {
        JsonElement _e;
        // A missing key or a value that is not an array gives null, not an empty list.
        if (!config.TryGetValue(_key, out _e) || _e.ValueKind != JsonValueKind.Array)
        {
            return null;
        }
        ArrayList _list = new ArrayList();
        foreach (JsonElement _item in _e.EnumerateArray())
        {
            _list.Add(ToText(_item));
        }
        return _list;
    }
}
