/*
 * Holds one client version entry, written as the "config" XML element: a numeric version plus four
 * success flags for the download, update, self-update and second-update stages.
 */
using System;
using System.Xml.Serialization;

namespace BELLETO.ViewModel.Main
{
    [XmlRootAttribute("config")]
    public class ClientConfig
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it sets Version to 1.0 and leaves
        /// all flags false.
        /// </summary>
        public ClientConfig()
            : this(1.0) { }
        public ClientConfig(double version)
        {
            this.Version = version;
        }
        /// <summary>
        /// 客户端版本号
        /// </summary>
        public double Version { get; set; }

        /// <summary>
        /// 下载标志
        /// </summary>
        public bool DownLoadSuccess { get; set; }
        /// <summary>
        /// 更新标志
        /// </summary>
        public bool UpdateSuccess { get; set; }

        /// <summary>
        /// 更新了自身
        /// </summary>
        public bool UpdateSelfSuccess { get; set; }

        /// <summary>
        /// 直接更新的多PE
        /// </summary>
        public bool SecondUpdateSuccess { get; set; }
    }
}
