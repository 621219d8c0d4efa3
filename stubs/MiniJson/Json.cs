// Stand-in for the MiniJSON-style Json parser (headless, for this project), handing on to
// System.Text.Json: objects become Dictionary<string, object>, arrays List<object>, numbers long
// or double; text that is not JSON gives null.
using System.Collections.Generic;
using System.Text.Json;

public static class Json
{
    public static object Deserialize(string json)
    {
        try
        {
            using (JsonDocument l_doc = JsonDocument.Parse(json))
                return convert(l_doc.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object convert(JsonElement p_element)
    {
        switch (p_element.ValueKind)
        {
            case JsonValueKind.Object:
                var l_dict = new Dictionary<string, object>();
                foreach (JsonProperty l_property in p_element.EnumerateObject()) l_dict[l_property.Name] = convert(l_property.Value);
                return l_dict;
            case JsonValueKind.Array:
                var l_list = new List<object>();
                foreach (JsonElement l_item in p_element.EnumerateArray()) l_list.Add(convert(l_item));
                return l_list;
            case JsonValueKind.String: return p_element.GetString();
            case JsonValueKind.Number: return p_element.TryGetInt64(out long l_long) ? (object)l_long : p_element.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}
