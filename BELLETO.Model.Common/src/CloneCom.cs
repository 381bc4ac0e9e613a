/*
 * Extension method that deep-copies an object by serializing it into an in-memory stream with
 * BinaryFormatter and reading it back, so every type in the object graph must be marked
 * serializable.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BELLETO.Model.Common
{
    public static class CloneCom
    {
        public static T DeepCopy<T>(this T obj)
        {
            try
            {
                object retval;
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    //序列化成流
                    bf.Serialize(ms, obj);
                    // Rewinds to the start; without this, Deserialize would begin reading at the
                    // end of the stream.
                    ms.Seek(0, SeekOrigin.Begin);
                    //反序列化成对象
                    retval = bf.Deserialize(ms);
                    ms.Close();
                }
                return (T)retval;
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
