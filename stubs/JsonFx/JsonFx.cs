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
                throw new JsonDeserializationException(e);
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

    public class JsonDeserializationException : InvalidOperationException
    {
        readonly int line, col;     // where in the text it failed, as Newtonsoft.Json reports it

        internal JsonDeserializationException(JsonException e) : base(e.Message, e)
        {
            if (e is JsonReaderException re)
            {
                line = re.LineNumber;
                col = re.LinePosition;
            }
            else if (e is Newtonsoft.Json.JsonSerializationException se)
            {
                line = se.LineNumber;
                col = se.LinePosition;
            }
        }

        // Line and column (both from 1) of the failing place in the text that was read.
        public void GetLineAndColumn(string source, out int line, out int col)
        {
            line = Math.Max(1, this.line);
            col = Math.Max(1, this.col);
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
