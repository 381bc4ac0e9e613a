/*
 * Rewrites the first WCF base address in the running executable's config file from a host, port
 * and path, saves the file and reloads the services section. FindNode searches depth-first for the
 * baseAddresses element anywhere under the configuration root.
 */
using System.Configuration;
using System.Xml;

namespace Calrolia.DecoderService.GenericObject
{
    /// <summary>
    /// 对Config文件进行一些操作
    /// </summary>
    public class ConfigWCF
    {
        /// <summary>
        /// 更改配置文件中的值
        /// </summary>
        /// <param name="serverip"></param>
        /// <param name="port"></param>
        /// <param name="serverString"></param>
        public static void UpdateConfig(string serverip, int port, string serverString)
        {
            Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch any external resources the file refers to.
            doc.XmlResolver = null;
            doc.Load(cfg.FilePath);

            XmlNode node;

            node = doc.SelectSingleNode("configuration");

            if (null != node)
            {
                XmlNode baseNode = FindNode(node, "baseAddresses");
                if (null != baseNode && null != baseNode.Attributes)
                {
                    if (baseNode.ChildNodes != null && baseNode.ChildNodes.Count > 0)
                    {
                        // Only the first child of baseAddresses changes: for host A, port 8080 and
                        // path TvWallControlEx its attribute becomes an http address with
                        // authority A:8080. If any node on the way is missing, the file is saved
                        // unchanged.
                        baseNode.ChildNodes[0].Attributes["baseAddress"].Value = string.Format("http://{0}:{1}/{2}", serverip, port, serverString);
                    }
                }
            }

            doc.Save(cfg.FilePath);
            // 配置已在内存中读过：重读服务一节，使本次启动的ServiceHost用新地址
            ConfigurationManager.RefreshSection("system.serviceModel/services");
        }

        /// <summary>
        /// Checks the node's direct children for the name first, then recurses into each child in
        /// document order and returns the first match; a null node gives null.
        /// </summary>
        private static XmlNode FindNode(XmlNode parentNode, string xpath)
        {
            XmlNode result = null;
            if (null == parentNode) return result;

            result = parentNode.SelectSingleNode(xpath);
            if (null != result) return result;

            XmlNodeList nodeList = parentNode.ChildNodes;
            foreach (XmlNode node in nodeList)
            {
                result = FindNode(node, xpath);
                if (null != result) break;
            }
            return result;
        }
    }
}
