using System;

/// <summary>
/// A player of the multiplayer service; the name is asked of the server by objectId, or taken
/// from the cache when the caller allows it.
/// </summary>
[Serializable]
public class User
{
    public string objectId;
    public string userName;

    public void GetUserName(Action<string> _callback)
    {
        GetUserName(false, _callback);
    }

    public void GetUserName(bool _useCache, Action<string> _callback)
    {
        if (!_useCache || string.IsNullOrEmpty(userName))
        {
            userName = MatchServer.GetUserName(objectId);
        }
        _callback(userName);
    }
}
