/*
 * Converts command objects to and from JSON with three libraries: DataContractJsonSerializer to
 * write typed commands, JavaScriptSerializer to parse replies, and Json.NET for any object. The
 * two typed methods catch every exception, so callers must test for an empty string or a null
 * result.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

namespace BELLETO.Model.WELSANIX
{
    /// <summary>
    /// 命令序列化类
    /// </summary>
	class CmdSerializer
	{
        /// <summary>
        /// Json序列化命令
        /// </summary>
        /// <typeparam name="T">命令的类型，或结构</typeparam>
        /// <param name="cls">命令</param>
        /// <returns></returns>
        public static string Serializer<T>(T cls)
        {
            string jsonString = string.Empty;
            try
            {
                // The serializer is built for the declared type T, so T's contract attributes
                // shape the output. Any exception leaves jsonString empty.
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream stream = new MemoryStream())
                {
                    ser.WriteObject(stream, cls);
                    jsonString = Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch (Exception)
            {
            }
            return jsonString;
        }

		/// <summary>
		/// On failure this returns null and puts the exception message in error; on success error
		/// stays null.
		/// </summary>
		public static T Deserializer<T>(string jsonString, out string error) where T : class
		{
			error = null;
			try
			{
				JavaScriptSerializer jsonDeserializer = new JavaScriptSerializer();
				return jsonDeserializer.Deserialize<T>(jsonString);
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return null;
			}
		}

        public static string SerializeObject(object result)
        {
            return JsonConvert.SerializeObject(result);
        }
    }
}
