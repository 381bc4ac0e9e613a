using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace PERegister.Model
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
    }
}
