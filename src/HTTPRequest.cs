using System;
using System.Collections;

/// <summary>
/// Sends a request and calls back on the frame loop once it is done: a 2xx answer calls
/// _onSuccess, anything else _onError with the status and a message.
/// </summary>
public static class HTTPRequest
{
    public static void DoRequest(HTTP.Request _request, Action<HTTP.Request> _onSuccess, Action<int, int, string> _onError)
    {
        _request.Send();
        Blackboard.Instance.StartCoroutine(Wait(_request, _onSuccess, _onError));
    }

    private static IEnumerator Wait(HTTP.Request _request, Action<HTTP.Request> _onSuccess, Action<int, int, string> _onError)
    {
        while (!_request.isDone)
        {
            yield return null;
        }
        if (_request.exception != null)
        {
            _onError(0, 0, _request.exception.Message);
        }
        else if (_request.response.status / 100 != 2)
        {
            _onError(_request.response.status, _request.response.status, _request.response.Text);
        }
        else
        {
            _onSuccess(_request);
        }
    }
}
