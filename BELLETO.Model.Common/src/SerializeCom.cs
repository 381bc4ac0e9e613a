using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BELLETO.Model.Common
{
    /// <summary>
    /// 用于对象序列化和反序列化的类
    /// </summary>
    public static class SerializeCom
    {
        /// <summary>
        /// 序列化对象到指定的文件
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="source">源对象</param>
        /// <returns>是否成功</returns>
        public static bool BinarySerialize(string filename, object source)
        {
            var sFile = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read);

            try
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(sFile, source);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                sFile.Close();
                return false;
            }
            sFile.Close();
            return true;
        }

        /// <summary>
        /// 反序列化指定的文件为对象
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns>反序列化得到的对象</returns>
        public static object BinaryDeSerialize(string filename)
        {
            // 如果文件不存在，返回为空
            if (!File.Exists(filename)) return null;
            var sFile = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

            object result;
            try
            {
                var formatter = new BinaryFormatter();
                result = formatter.Deserialize(sFile);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                result = null;
            }
            sFile.Close();
            return result;
        }

        /// <summary>
        /// 以XML序列化对象到指定的文件, extraTypes naming the derived types the object may hold
        /// </summary>
        /// <returns>是否成功</returns>
        public static bool XmlSerialize(string filename, object source, Type[] extraTypes = null)
        {
            try
            {
                var serializer = new XmlSerializer(source.GetType(), extraTypes ?? Type.EmptyTypes);
                using (var sFile = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                    serializer.Serialize(sFile, source);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 反序列化指定的XML文件为type的对象; null when the file is missing or unreadable
        /// </summary>
        public static object XmlDeSerialize(string filename, Type type, Type[] extraTypes = null)
        {
            if (!File.Exists(filename)) return null;
            try
            {
                var serializer = new XmlSerializer(type, extraTypes ?? Type.EmptyTypes);
                using (var sFile = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    return serializer.Deserialize(sFile);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The JSON of the object by the data contract of type (public fields of a [Serializable] class)
        /// </summary>
        public static string JsonSerialize(object source, Type type)
        {
            var serializer = new DataContractJsonSerializer(type);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, source);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// The JSON of the object's public properties (Json.NET, honouring its attributes), each object
        /// with its type ("$type", which the readers' InheritConverter makes it from), a reference back to
        /// an object being written (a parent) and null values left out
        /// </summary>
        public static string SerializeObject(object source)
        {
            return JsonConvert.SerializeObject(source, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// The length in bytes of the string in the system's ANSI code page, as native calls take it
        /// </summary>
        public static int GetLength(string str)
        {
            return Encoding.Default.GetByteCount(str);
        }
    }
}
