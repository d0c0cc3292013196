using System;

/// <summary>
/// A player of the multiplayer service.
/// </summary>
[Serializable]
public class User
{
    public string objectId;
    public string userName;

    public void GetUserName(Action<string> _callback)
    {
        _callback(userName);
    }

    public void GetUserName(bool _useCache, Action<string> _callback)
    {
        _callback(userName);
    }
}
