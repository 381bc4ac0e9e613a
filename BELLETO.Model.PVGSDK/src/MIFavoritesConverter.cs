/*
 * Json.NET converter that reads anything declared as exactly MIFavorites into the concrete
 * MFavorites class and writes values through the serializer unchanged.
 */
using System;
using BELLETO.Model.ISDK;
using Newtonsoft.Json;
namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 转换器，将MIFavorites反序列化为MFavorites
    /// </summary>
    public class MIFavoritesConverter : JsonConverter
	{
		public override Boolean CanConvert(Type objectType)
		{
            // Exact match only, so the runtime MFavorites value passed on by WriteJson is not
            // claimed here again.
            return objectType == typeof(MIFavorites);
		}

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
            return serializer.Deserialize<MFavorites>(reader);
        }

		public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, value);
		}
	}
}
