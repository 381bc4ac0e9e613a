/*
 * Finds a client's stored permission record by name. VerifyAccess reads <path>/<name>.key1, and
 * when that file does not exist it falls back to CreateAccessKey0. CreateAccessKey0 builds a fresh
 * MAccess from the local IP and MAC address, with IsAccess false, and writes it to
 * <path>/<name>.key0. GetAccessKey0 reads a .key0 file back and resets two fields on the loaded
 * record.
 */
using System;
using BELLETO.Model.Common;
using System.IO;

namespace PERegister.Model
{
    public class MAccessAssist
    {

        /// <summary>
        /// 尝试获得当前注册授权
        /// </summary>
        /// <param name="path">生成目路径</param>
        /// <param name="name">客户端名称，生成的key1文件名</param>
        /// <returns>返回待验证的授权类实例</returns>
        public static MAccess VerifyAccess(string path, string name)
        {
            string strFileName = System.IO.Path.Combine(path, name + MAccess.Key1Extensions);
            // A missing .key1 file is the normal first-run case: a .key0 file is written instead
            // and its record returned.
            if (!File.Exists(strFileName)) //不存在授权文件，正常情况下会出现这个问题
            {
                return CreateAccessKey0(path, name);
            }

            //存在授权文件，开始核对
            MAccess recvAccess = (MAccess)SerializeCom.BinaryDeSerialize(strFileName);
            // BinaryDeSerialize returns null when reading or deserializing fails, so null here
            // means the .key1 file exists but could not be loaded.
            if (recvAccess == null) return null;

            return recvAccess;
        }

        /// <summary>
        /// 创生key0权限文件
        /// </summary>
        /// <param name="path">生成目录</param>
        /// <param name="name">文件名</param>
        /// <returns>返回授权类实例</returns>
        public static MAccess CreateAccessKey0(string path, string name)
        {
            try
            {
                string strFileName = System.IO.Path.Combine(path, name + MAccess.Key0Extensions);
                MAccess recvAccess = new MAccess
                                         {
                                             FileName = strFileName,
                                             IsAccess = false,
                                             IPAddress = SystemInfoCom.GetLocalHostIPAddress(),
                                             MacAddress = SystemInfoCom.GetMacAddress()
                                         };

                SerializeCom.BinarySerialize(strFileName, recvAccess);
                return recvAccess;
            }
            catch (Exception)
            {
                // Catches exceptions from Path.Combine, from the SystemInfoCom lookups, or from
                // the FileStream that BinarySerialize opens outside its own try block.
                return null;
            }
        }

        /// <summary>
        /// 获得本地权限文件.key0
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="name">文件名</param>
        /// <returns>返回解析后的.key0文件</returns>
        private static MAccess GetAccessKey0(string path, string name)
        {
            string strFileName = System.IO.Path.Combine(path, name + MAccess.Key0Extensions);

            //存在授权文件，开始核对
            var recvAccess = (MAccess)SerializeCom.BinaryDeSerialize(strFileName);
            if(recvAccess!=null)
            {
                recvAccess.FileName = strFileName;
                // The loaded record takes the path it was just read from, not the one stored in
                // the file, and is marked false whatever the file holds.
                recvAccess.IsAccess = false;               
            }
            return recvAccess;
        }
    }
}
