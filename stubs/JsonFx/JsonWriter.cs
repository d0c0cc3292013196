// Stand-in for JsonFx's JsonFx.Json.JsonWriter: System.Text.Json with fields, indented, enums as numbers.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JsonFx.Json;

public class JsonWriter
{
    internal static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        WriteIndented = true,
        IgnoreReadOnlyProperties = true,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
    };

    public static string Serialize(object value) => JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), options);
}
