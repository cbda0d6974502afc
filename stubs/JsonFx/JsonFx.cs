// Stand-in for JsonFx (JsonFx.Json): JsonReader and JsonWriter over Newtonsoft.Json, with JsonFx's conventions (public fields and properties, [JsonIgnore], enums by name).
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    public class JsonReader
    {
        // Empty text gives the type's default.
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrEmpty(value))
                return default(T);
            try
            {
                return JsonConvert.DeserializeObject<T>(value, JsonFxConventions.Settings);
            }
            catch (JsonException e)
            {
                throw JsonDeserializationException.From(e, value);
            }
        }
    }

    public class JsonWriter
    {
        public static string Serialize(object data)
        {
            return JsonConvert.SerializeObject(data, JsonFxConventions.Settings);
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    public class JsonSerializationException : InvalidOperationException
    {
        public JsonSerializationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class JsonDeserializationException : JsonSerializationException
    {
        readonly int index;     // where in the text it failed

        public JsonDeserializationException(string message, Exception innerException, int index) : base(message, innerException)
        {
            this.index = index;
        }

        // Line and column (both from 1) of the failing place in the text that was read.
        public void GetLineAndColumn(string source, out int line, out int col)
        {
            line = 1;
            col = 1;
            if (source == null)
                return;
            for (int i = 0; i < index && i < source.Length; i++)
            {
                if (source[i] == '\n')
                {
                    line++;
                    col = 1;
                }
                else
                {
                    col++;
                }
            }
        }

        internal static JsonDeserializationException From(JsonException e, string source)
        {
            int line = 0, position = 0;
            if (e is JsonReaderException re)
            {
                line = re.LineNumber;
                position = re.LinePosition;
            }
            else if (e is Newtonsoft.Json.JsonSerializationException se)
            {
                line = se.LineNumber;
                position = se.LinePosition;
            }
            int index = 0;
            for (int l = 1; l < line && index < source.Length; index++)
            {
                if (source[index] == '\n')
                    l++;
            }
            index = Math.Min(source.Length, index + Math.Max(0, position - 1));
            return new JsonDeserializationException(e.Message, e, index);
        }
    }

    // Public fields and properties by their own names, enums by name, members marked [JsonIgnore] left out.
    static class JsonFxConventions
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            Converters = { new StringEnumConverter() }
        };

        sealed class Resolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
                    property.Ignored = true;
                return property;
            }
        }
    }
}
