/*
 * XML-serializable update settings read from and written to a file. Load remembers the file path
 * so the parameterless Save can write back to the same file.
 */
namespace Network.Updatework {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    [Serializable]
    public class ServerConfig {
        /// <summary>
        /// Private, so XmlSerializer neither writes nor reads it; only Load sets it.
        /// </summary>
        private string _path;
        /// <summary>
        /// -1 remains when the XML has no Version element, and UpdateApp.CheckUpdate compares
        /// against -1 to detect a failed read.
        /// </summary>
        private double _version = -1;
        private bool _closeHost = true;
        private string _host = string.Empty;

        public ServerConfig() {
        }

        public static ServerConfig Load(string path) {
            ServerConfig config = null;
            // FileMode.Open throws if the file is missing, and malformed XML throws from
            // Deserialize.
            using (Stream stream = new FileStream(path, FileMode.Open)) {
                XmlSerializer xsm = new XmlSerializer(typeof(ServerConfig));
                config = xsm.Deserialize(stream) as ServerConfig;
                if (config != null) {
                    config._path = path;
                }
            }
            return config;
        }

        public double Version {
            get {
                return _version;
            }
            set {
                _version = value;
            }
        }

        public bool CloseHost {
            get {
                return this._closeHost;
            }
            set {
                this._closeHost = value;
            }
        }
        public string UpdateFilePath {
            get;
            set;
        }
        public List<string> UpdateFolders {
            get;
            set;
        }

        public string Host {
            get {
                return this._host;
            }
            set {
                this._host = value;
            }
        }

        public void Save(string path) {
            try {
                // FileMode.Create truncates any existing file before writing.
                using (Stream stream = new FileStream(path, FileMode.Create)) {
                    XmlSerializer xsm = new XmlSerializer(typeof(ServerConfig));
                    xsm.Serialize(stream, this);
                }
            } catch (Exception) {
                throw;
            }
        }

        public void Save() {
            // Only instances obtained from Load have a path; others must use Save(path).
            if (_path == null) {
                throw new NullReferenceException("path is null");
            }
            Save(_path);
        }


    }
}
