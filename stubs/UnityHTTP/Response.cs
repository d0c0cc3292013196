// Stand-in for UnityHTTP's HTTP.Response: status code and body.
using System.Text;

namespace HTTP;

public class Response
{
    public int status;
    public byte[] bytes;
    public string Text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
}
