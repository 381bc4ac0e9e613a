/*
 * Json.NET converter that reads anything declared as exactly MIFavoritesData into the concrete
 * MFavoritesData class and writes values through the serializer unchanged.
 */
using System;
using Newtonsoft.Json;
using BELLETO.Model.ISDK;
namespace BELLETO.Model.PVGSDK
{
    public class MIFavoritesDataConverter : JsonConverter
    {
        public override Boolean CanConvert(Type objectType)
        {
            // Exact match only, so the runtime MFavoritesData value passed on by WriteJson is not
            // claimed here again.
            return objectType == typeof(MIFavoritesData);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<MFavoritesData>(reader);
        }

        public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
