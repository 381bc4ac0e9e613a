/*
 * Holds a host, version, update file path and close flag that are read from and written to an XML
 * file with XmlSerializer. Load deserializes a file and remembers its path, so the parameterless
 * Save can write back to the same file. An instance built with the constructor has no path and
 * must use Save(path).
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class ServerConfig
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances while
        /// deserializing.
        /// </summary>
        public ServerConfig()
        {
        }
        /// <summary>
        /// 加载文档
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static ServerConfig Load(string path)
        {
            ServerConfig clientManage = null;
            // FileMode.Open throws if the file does not exist, so a missing file does not give a
            // default instance.
            using (Stream fs = new FileStream(path, FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ServerConfig));
                clientManage = serializer.Deserialize(fs) as ServerConfig;
                if (clientManage != null)
                {
                    clientManage._path = path;
                }
            }
            return clientManage;
        }


        /// <summary>
        /// Private, so XmlSerializer neither writes nor reads it; only Load sets it.
        /// </summary>
        private string _path = null;
        /// <summary>
        /// Stays -1 when the file has no Version element.
        /// </summary>
        private double _version = -1;
        public double Version
        {
            get { return _version; }
            set { _version = value; }
        }
        private bool _closeHost = true;
        public bool CloseHost
        {
            get { return _closeHost; }
            set { _closeHost = value; }
        }
        /// <summary>
        /// 更新文件的路径
        /// </summary>
        public string UpdateFilePath { get; set; }
        /// <summary>
        /// 主机
        /// </summary>
        private string _host = string.Empty;
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            try
            {
                // FileMode.Create replaces any existing file, truncating its old content.
                using (Stream fs = new FileStream(path, FileMode.Create))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ServerConfig));
                    serializer.Serialize(fs, this);
                }
            }
            catch (Exception)
            {
                // Rethrows the same exception with its stack trace preserved.
                throw;
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Only an instance returned by Load has a path; otherwise this throws before any file
            // is touched.
            if (_path == null) throw new NullReferenceException("path is null");
            this.Save(this._path);
        }


    }
}
