/*
 * Json.NET converter for polymorphic GraphQL results on types marked directly with
 * HasFragmentsAttribute. It reads the JSON object and looks in the same assembly for a subclass
 * whose class name equals the __typename field. If one is found, it deserializes into that
 * subclass with a separate serializer; otherwise it converts to the declared type. Writing is
 * disabled, so serialization uses the default behaviour.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;

namespace Zaldenia.Core.GraphQl.Converters
{
    public class FragmentConverter : JsonConverter
    {
        private static JsonSerializerSettings? _Settings { get; set; }
        
        public override bool CanConvert(Type objectType)
        {
            return objectType.GetCustomAttribute<HasFragmentsAttribute>(false) != null;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JToken.ReadFrom(reader) as JObject;
            try
            {
                var hasFragments = objectType.GetCustomAttribute<HasFragmentsAttribute>(false);
                if (jObject == null || !CanConvert(objectType))
                    return jObject?.ToObject(objectType);

                string? typeName = jObject["__typename"]?.Value<string>();

                var type = objectType.Assembly.DefinedTypes
                    .Where(i => i.IsSubclassOf(objectType)).ToArray()
                    .FirstOrDefault(i => i.Name == typeName);

                if (type == null)
                    return jObject.ToObject(objectType);

                // The settings are cached in a static property on first use, so later
                // configuration changes do not reach this converter.
                _Settings ??=
                    GraphQl.Configuration?.GetSerializerSettings() ?? new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.All,
                    };

                var serializerInner = JsonSerializer.CreateDefault(_Settings);
                return serializerInner.Deserialize(new JTokenReader(jObject), type);
            }
            catch (Exception e)
            {
                // Any failure is reported through the error tracker when one is set, and the
                // object falls back to the declared type.
                Modules.AppCenter?.TrackError(e);
                return jObject.ToObject(objectType);
            }
        }
        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) { }
    }
}
