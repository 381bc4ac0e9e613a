using System.Xml;

namespace BELLETO.Model.Common
{
    /// <summary>
    /// XML file helpers.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// The XML document loaded from the file.
        /// </summary>
        public static XmlDocument xmlDoc(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }
    }
}
