// Stand-in for CommonUtils.Helpers (the maker's private library): enum descriptions and a JSON converter.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CommonUtils.Helpers
{
    public class ValueDescription
    {
        public object Value { get; set; }

        public string Description { get; set; }
    }

    public static class EnumHelper
    {
        public static string GetDescription(this Enum value)
        {
            var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            var attribute = member?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute?.Description ?? value.ToString();
        }

        public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions(Type enum_type)
        {
            return Enum.GetValues(enum_type).Cast<Enum>()
                       .Select(x => new ValueDescription { Value = x, Description = x.GetDescription() });
        }
    }
}

namespace CommonUtils.Helpers.JsonHelpers
{
    /// <summary>Writes a string that holds JSON as a JSON value and reads a JSON value back into a string.</summary>
    public class JsonObjectToStringJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type object_type)
        {
            return object_type == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type object_type, object existing_value, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var token = JToken.Load(reader);
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var json = value as string;
            if (string.IsNullOrEmpty(json))
                writer.WriteNull();
            else
                writer.WriteRawValue(json);
        }
    }
}
