/*
 * Saves a list of client version entries, along with the server address, server config path, temp
 * download path and host executable name, as an XML document rooted at "manage". Load reads a
 * file. If the file is missing or cannot be read, Load builds a default instance bound to that
 * path and writes it out at once. The instance keeps its file path, so the parameterless Save
 * writes back to where it was loaded. LatestConfig returns the entry with the highest Version, and
 * first adds and saves a default entry when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;

namespace BELLETO.ViewModel.Main
{
    [XmlRootAttribute("manage", Namespace = "http://www.jalnonor.com")]
    public class ClientManage
    {
        /// <summary>
        /// This is the target of the parameterless Save. It is private, so XmlSerializer does not
        /// write it, and Load sets it again after reading.
        /// </summary>
        private string _filepath;
        private List<ClientConfig> clientconfigs;

        /// <summary>
        /// XmlSerializer also calls this constructor, so these defaults are replaced by any values
        /// found in the XML.
        /// </summary>
        public ClientManage()
            : this("client.xml", "127.0.0.1", "serverconfig.xml", "")
        {
        }
        public ClientManage(string path, string serverip, string serverpath, string temfilepath)
        {
            this._filepath = path;
            this.ServerIP = serverip;
            this.ServerConfigPath = serverpath;
            this.TempFilePath = temfilepath;
        }

        /// <summary>
        /// 配置文件集合
        /// </summary>
        public List<ClientConfig> ClientConfigs
        {
            // Creates an empty list when needed so callers never get null, even after the setter
            // or the XML assigned null.
            get
            {
                if (this.clientconfigs == null)
                {
                    this.clientconfigs = new List<ClientConfig>();
                }
                return this.clientconfigs;
            }
            set
            {
                this.clientconfigs = value;
            }
        }
        /// <summary>
        /// 服务器IP
        /// </summary>
        private string _serverIP = string.Empty;
        public string ServerIP
        {
            get { return _serverIP; }
            set { _serverIP = value; }
        }
        /// <summary>
        /// 服务器端文件路径
        /// </summary>
        private string _serverConfigPath = string.Empty;
        public string ServerConfigPath
        {
            get { return _serverConfigPath; }
            set { _serverConfigPath = value; }
        }
        /// <summary>
        /// 客户端下载临时文件路径
        /// </summary>
        private string _tempfilepath = string.Empty;
        public string TempFilePath
        {
            get { return _tempfilepath; }
            set
            {
                _tempfilepath = value;
            }
        }
        /// <summary>
        /// 主机
        /// </summary>
        private string _host = "BELLETO.exe";
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }

        /// <summary>
        /// 升级自身文件
        /// </summary>
        private List<UpdateFile> _updateFiles;
        public List<UpdateFile> UpdateFiles
        {
            get
            {
                // Each read replaces the stored list with a new result from
                // UpdateFile.GetSelfFiles, so the getter does not return a list given to the
                // setter.
                _updateFiles = UpdateFile.GetSelfFiles();
                return _updateFiles;
            }
            set
            {
                this._updateFiles = value;
            }
        }


        /// <summary>
        /// 加载并反序列化文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static ClientManage Load(string path)
        {
            ClientManage clientManage = null;

            if (File.Exists(path))
            {
                // The using block closes the stream whether or not deserialization succeeds.
                using (Stream fs = new FileStream(path, FileMode.Open))
                {
                    try
                    {
                        Type[] types = { typeof(ClientConfig), typeof(UpdateFile) };
                        XmlSerializer serializer = new XmlSerializer(typeof(ClientManage));
                        clientManage = serializer.Deserialize(fs) as ClientManage;
                        if (clientManage != null)
                        {
                            // The XML does not carry the path, so it is restored here.
                            clientManage._filepath = path;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            //如果反序列化不成功便创建并保存到目录中
            if (clientManage == null)
            {
                // Reached when the file is missing, malformed or not a ClientManage; the default
                // then replaces the file at path.
                clientManage = new ClientManage();
                clientManage._filepath = path;
                clientManage.Save();
            }
            return clientManage;
        }
        /// <summary>
        /// 序列化xml文档
        /// </summary>
        /// <returns></returns>
        public void Save(string path)
        {
            try
            {
                // A relative path is resolved against the current directory, so GetDirectoryName
                // gives a real folder that can be created if it is missing.
                string fullpath = Path.GetFullPath(path);
                if (!Directory.Exists(Path.GetDirectoryName(fullpath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fullpath));
                }
                // FileMode.Create empties an existing file before writing.
                using (Stream fs = new FileStream(fullpath, FileMode.Create))
                {
                    Type[] types = { typeof(ClientConfig), typeof(UpdateFile) };
                    XmlSerializerNamespaces xmlNamespace = new XmlSerializerNamespaces();
                    xmlNamespace.Add("", "");
                    XmlSerializer serializer = new XmlSerializer(typeof(ClientManage));
                    serializer.Serialize(fs, this);
                }
            }
            catch (Exception e)
            {
                // Any IO or serialization failure is only traced; the caller is not told the save
                // failed.
                Trace.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// 默认保存方式
        /// </summary>
        public void Save()
        {
            this.Save(this._filepath);
        }
        /// <summary>
        /// 返回最新版本的配置类
        /// </summary>
        /// <returns></returns>
        public ClientConfig LatestConfig()
        {
            //如果已有配置存在
            if (this.ClientConfigs.Count > 0)
            {
                //查找版本最新的配置
                ClientConfig clnconfigLasted = this.ClientConfigs[0];
                // Because the test is strict greater-than, the earliest entry wins among equal
                // versions: for versions 1.0, 2.0, 2.0 the first 2.0 is returned.
                foreach (ClientConfig item in this.ClientConfigs)
                {
                    if (item.Version > clnconfigLasted.Version)
                    {
                        clnconfigLasted = item;
                    }
                }
                return clnconfigLasted;
            }
            //否则创建配置
            else
            {
                var clientconfig = new ClientConfig()
                {
                    DownLoadSuccess = true,
                    UpdateSuccess = true,
                    UpdateSelfSuccess = true,
                    Version = 1.0,
                    SecondUpdateSuccess = false,
                };
                // After adding and saving, the recursive call takes the branch above and returns
                // the new entry; it ends because the list is no longer empty.
                this.ClientConfigs.Add(clientconfig);
                this.Save();
                return this.LatestConfig();
            }
        }

    }
}
