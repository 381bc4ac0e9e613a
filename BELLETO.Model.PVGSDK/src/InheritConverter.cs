/*
 * Json.NET converter that reads any type assignable to T by creating the concrete class named in
 * the JSON's "$type" property with its parameterless constructor, then filling it through the
 * serializer. It only reads; WriteJson throws, so values must be written without it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 转换器，按$type创建派生类型实例
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class InheritConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObj = JObject.Load(reader);
            T t = Create(objectType, jObj);
            // Populate runs over a new reader on the loaded object, so the instance's members
            // still go through the serializer's settings and converters.
            serializer.Populate(jObj.CreateReader(), t);
            return t;
        }


        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new InvalidOperationException("never use this in serialize");
        }

        protected virtual T Create(Type objectType, JObject jObject)
        {
            T instance = default(T);
            try
            {
                // A missing $type yields null here, and the resulting NullReferenceException is
                // caught below and rethrown as InvalidCastException.
                string typeName = ((jObject["$type"] as JValue).Value as string);

                Type type = System.Type.GetType(typeName);
                if (type == null || !typeof(T).IsAssignableFrom(type))
                {
                    throw new InvalidCastException(string.Format("{0} is not assignable to {1}", typeName, typeof(T)));
                }

                instance = (T)Activator.CreateInstance(type);
            }
            catch (NullReferenceException)
            {
                throw new InvalidCastException("Add ItemTypeNameHandling setting"); 
            }

            return instance;
        }
    }
}
