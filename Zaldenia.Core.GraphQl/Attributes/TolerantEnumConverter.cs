/*
 * Json.NET converter for enums and nullable enums that tolerates unknown input instead of failing
 * on it. A string token is matched case-insensitively against the enum's names, and an integer
 * token against its defined numeric values. Any other token, or a token with no match, goes to a
 * fallback. For non-nullable targets the fallback is a member named Unknown in any casing, or else
 * the first declared name; nullable targets get null. Writing emits the value's ToString text, so
 * a defined value becomes its member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zaldenia.Core.GraphQl.Attributes
{
    public class TolerantEnumConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            var type = IsNullableType(objectType) ? Nullable.GetUnderlyingType(objectType) : objectType;
            return type.IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var isNullable = IsNullableType(objectType);
            var enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;
            var names = Enum.GetNames(enumType);
            
            if (reader.TokenType == JsonToken.String)
            {
                var enumText = reader.Value.ToString();

                if (!string.IsNullOrEmpty(enumText))
                    if (names.Where(n => String.Equals(n, enumText, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() is { } name)
                        return Enum.Parse(enumType, name);
            }
            else if (reader.TokenType == JsonToken.Integer)
            {
                var value = Convert.ToInt32(reader.Value);
                List<int> values = new();
                foreach (object? item in Enum.GetValues(enumType))
                {
                    values.Add(Convert.ToInt32(item));
                }
                // Example: for an enum with values 0 and 2, the integer 1 is not defined, so it
                // goes to the fallback rather than producing an undefined enum value.
                if (values.Contains(value))
                    return Enum.Parse(enumType, value.ToString());
            }

            if (!isNullable)
            {
                // Example: the text "gone" with members Active and Unknown yields Unknown; without
                // an Unknown member, it yields the first name that Enum.GetNames returns.
                if (names.Where(n => String.Equals(n, "Unknown", StringComparison.OrdinalIgnoreCase)).FirstOrDefault() is not { } name)
                    name = names.First();  
                return Enum.Parse(enumType, name);
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        private bool IsNullableType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}
