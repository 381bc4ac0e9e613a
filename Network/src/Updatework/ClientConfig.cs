/*
 * Holds one version entry for the updater: a version number plus four success flags. It is
 * serialized as a config element inside the list that ClientManage keeps.
 */
namespace Network.Updatework {
    using System;
    using System.Xml.Serialization;

    [XmlRoot("config")]
    public class ClientConfig {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor, and it starts every entry at version
        /// 1.
        /// </summary>
        public ClientConfig()
            : this(1) {
        }
        public ClientConfig(double version) {
            this.Version = version;
        }
        public double Version {
            get;
            set;
        }
        public bool DownLoadSuccess {
            get;
            set;
        }
        public bool UpdateSuccess {
            get;
            set;
        }
        public bool UpdateSelfSuccess {
            get;
            set;
        }
        public bool SecondUpdateSuccess {
            get;
            set;
        }
    }
}
