/*
 * Saves and loads the updater's client state as XML: server address, server config path, temp
 * folder, host executable name and a list of ClientConfig entries. Load reads the file at a path,
 * or writes and returns defaults when the file is missing or unreadable. The path is kept in a
 * private field that is not serialized, so Save() writes back to the path given to Load.
 */
namespace Network.Updatework {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    [XmlRoot("manage", Namespace = "http://www.jalnonor.com")]
    public class ClientManage {
        /// <summary>
        /// Save() with no arguments writes here, and Load restores it after deserializing because
        /// XmlSerializer skips private fields.
        /// </summary>
        private string _filepath;
        private List<ClientConfig> clientconfigs;
        private string _serverIP = string.Empty;
        private string _serverConfigPath = string.Empty;
        private string _tempfilepath = string.Empty;
        private string _host = "SVCP.exe";
        private List<UpdateFile> _updateFiles;
        /// <summary>
        /// XmlSerializer and Load's fallback both use these defaults: a local address, relative
        /// file names and a relative temp folder.
        /// </summary>
        public ClientManage()
            : this("client.xml", "127.0.0.1", "serverconfig.xml", "_temp") {

        }

        public ClientManage(string path, string serverip, string serverpath, string temfilepath) {
            this._filepath = path;
            this.ServerIP = serverip;
            this.ServerConfigPath = serverpath;
            this.TempFilePath = temfilepath;
        }

        public List<ClientConfig> ClientConfigs {
            get {
                // The list is created on first read, so reads through this property never return
                // null, even after the setter has been given null.
                if (clientconfigs == null) {
                    clientconfigs = new List<ClientConfig>();
                }
                return clientconfigs;
            }
            set {
                this.clientconfigs = value;
            }
        }

        public string ServerIP {
            get {
                return _serverIP;
            }
            set {
                this._serverIP = value;
            }
        }

        public string ServerConfigPath {
            get {
                return _serverConfigPath;
            }
            set {
                this._serverConfigPath = value;
            }
        }

        public string TempFilePath {
            get {
                return _tempfilepath;
            }
            set {
                this._tempfilepath = value;
            }
        }

        public string Host {
            get {
                return _host;
            }
            set {
                _host = value;
            }
        }

        public List<UpdateFile> UpdateFiles {
            get {
                // Each read replaces the stored list with a new UpdateFile.GetSelfFiles() result,
                // so a list given to the setter is not returned by later reads, and serializing
                // also reads through here.
                _updateFiles = UpdateFile.GetSelfFiles();
                return _updateFiles;
            }
            set {
                _updateFiles = value;
            }
        }

        public static ClientManage Load(string path) {
            ClientManage manage = null;
            if (File.Exists(path)) {
                using (Stream stream = new FileStream(path, FileMode.Open)) {


                    try {
                        XmlSerializer xsm = new XmlSerializer(typeof(ClientManage));
                        manage = xsm.Deserialize(stream) as ClientManage;
                        // If deserialization throws or yields something other than a ClientManage,
                        // manage stays null and the default below is used.
                        if (manage != null) {
                            manage._filepath = path;
                        }
                    } catch (Exception) {
                    }
                }

            }
            // When the file is missing or its content is unreadable, a default instance is written
            // to the requested path, so the next Load finds a file there.
            if (manage == null) {
                manage = new ClientManage();
                manage._filepath = path;
                manage.Save();
            }
            return manage;
        }

        public void Save(string path) {
            try {
                // The full path lets GetDirectoryName return the folder even for a bare name like
                // client.xml; exceptions here or while writing are caught and dropped.
                string filepath = Path.GetFullPath(path);
                if (!Directory.Exists(Path.GetDirectoryName(filepath))) {
                    Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                }
                using (Stream stream = new FileStream(filepath, FileMode.Create)) {
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    ns.Add(string.Empty, string.Empty);
                    XmlSerializer xsm = new XmlSerializer(typeof(ClientManage));
                    xsm.Serialize(stream, this);
                }
            } catch (Exception) {
            }
        }

        public void Save() {
            Save(_filepath);
        }

        public ClientConfig LatestConfig() {
            if (ClientConfigs.Count > 0) {
                ClientConfig config = ClientConfigs[0];
                // The strict less-than keeps the earliest of equal versions: for versions 1, 3, 3
                // the first 3 is returned.
                foreach (ClientConfig client in ClientConfigs) {
                    if (config.Version < client.Version) {
                        config = client;
                    }
                }
                return config;
            } else {
                // For an empty list, a version 1 entry marked downloaded and updated is added and
                // saved, and the single recursive call then returns that entry.
                ClientConfig newm = new ClientConfig();
                newm.DownLoadSuccess = true;
                newm.UpdateSuccess = true;
                newm.Version = 1;
                ClientConfigs.Add(newm);
                this.Save();
                return this.LatestConfig();
            }
        }
    }
}
