// Stand-in for Prime31 (P31RestKit, MiniJSON helpers): JSON text to and from ArrayList/Hashtable/string/double/long/bool, over Newtonsoft.Json.
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace P31RestKit
{
    // Arrays become ArrayList, objects Hashtable, whole numbers long and other numbers double; text that is not JSON gives null.
    public static class MiniJsonCodec
    {
        public static object Decode(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            try
            {
                return ToPlain(JToken.Parse(json));
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        public static string Encode(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Array:
                    ArrayList list = new ArrayList();
                    foreach (JToken item in token)
                        list.Add(ToPlain(item));
                    return list;
                case JTokenType.Object:
                    Hashtable table = new Hashtable();
                    foreach (JProperty property in ((JObject)token).Properties())
                        table[property.Name] = ToPlain(property.Value);
                    return table;
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.String:
                    return token.Value<string>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                default:
                    return null;
            }
        }
    }
}

public class MiniJSON
{
    public static string jsonEncode(object json)
    {
        return P31RestKit.MiniJsonCodec.Encode(json);
    }
}

public static class MiniJsonExtensions
{
    // Null when the text is not a JSON array.
    public static ArrayList arrayListFromJson(this string json)
    {
        return P31RestKit.MiniJsonCodec.Decode(json) as ArrayList;
    }
}
