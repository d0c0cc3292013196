// Stand-in for UnityHTTP's HTTP.Request: sent in the background over System.Net.Http; poll isDone.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP;

public class Request
{
    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    public string method, uri;
    public byte[] bytes;
    public volatile bool isDone;
    public Response response;
    public Exception exception;

    public Request(string method, string uri) => (this.method, this.uri) = (method, uri);

    public Request(string method, string uri, byte[] bytes) : this(method, uri) => this.bytes = bytes;

    public void Send() => Task.Run(async () =>
    {
        try
        {
            var m = new HttpRequestMessage(new HttpMethod(method), uri);
            if (bytes != null) m.Content = new ByteArrayContent(bytes);
            using var r = await client.SendAsync(m);
            response = new Response { status = (int)r.StatusCode, bytes = await r.Content.ReadAsByteArrayAsync() };
        }
        catch (Exception e)
        {
            exception = e;
        }
        isDone = true;
    });
}
