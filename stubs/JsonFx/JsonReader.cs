// Stand-in for JsonFx's JsonFx.Json.JsonReader: System.Text.Json with fields; null/default when the text does not parse.
using System.Text.Json;

namespace JsonFx.Json;

public class JsonReader
{
    public static T Deserialize<T>(string value)
    {
        try
        {
            return JsonSerializer.Deserialize<T>(value, JsonWriter.options);
        }
        catch (System.Exception)
        {
            return default;
        }
    }
}
