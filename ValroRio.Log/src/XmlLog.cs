/*
 * Stores log entries as Log elements under a LogRoot element in an XML file. The constructor loads
 * the file, first creating it with a declaration and an empty root if it is absent. If the file
 * cannot be read or written, it is renamed aside with a timestamp and a fresh file is started.
 * AddLog adds one element with DateTime, Type and Level attributes and saves the whole document.
 */
using System;
using System.IO;
using System.Xml;

namespace ValroRio.Log
{
    public class XmlLog : ALog
    {
        private readonly string _filename;
        private readonly XmlDocument document;
        private XmlNode _rootNode;
        private string _dateTimeFormat;

        public string DateTimeFormat
        {
            get { return _dateTimeFormat; }
            set { _dateTimeFormat = value; }
        }

        public XmlLog(string filename)
        {
            _filename = filename;
            document = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the file
            // refers to.
            document.XmlResolver = null;
            Loaded();
        }

        private void Loaded()
        {
            try
            {
                if (!File.Exists(_filename))
                {
                    XmlNode xmlNode = document.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                    document.AppendChild(xmlNode);

                    XmlNode parent = document.CreateNode(XmlNodeType.Element, "LogRoot", "");
                    document.AppendChild(parent);

                    document.Save(_filename);
                }

                document.Load(_filename);
                // A bare name selects the top-level LogRoot element, which AddLog appends beneath.
                _rootNode = document.SelectSingleNode("LogRoot");
            }
            catch (Exception)
            {
                // Moves the unreadable file to a sibling name with the current file time before
                // the extension, so log.xml becomes log{ticks}.xml. It then clears the document
                // and retries from scratch.
                string filename = Path.Combine(Path.GetDirectoryName(_filename),
                                               string.Format("{0}{1}{2}", Path.GetFileNameWithoutExtension(_filename),
                                                             DateTime.Now.ToFileTime(), Path.GetExtension(_filename)));
                File.Move(_filename, filename);
                File.Delete(_filename);
                document.RemoveAll();
                Loaded();
            }
        }

        public override bool AddLog(LogTypes logType, LogLevels level, DateTime logTime, string msg)
        {
            // Serializes callers so that document edits and saves from concurrent entries don't
            // interleave.
            lock (this)
            {
                try
                {
                    // 创建元素
                    XmlElement xmlElement = document.CreateElement("Log");
                    xmlElement.InnerText = msg;

                    // 创建属性
                    XmlAttribute dateTime = document.CreateAttribute("DateTime");
                    // DateTimeFormat defaults to null, which gives DateTime's general format.
                    dateTime.InnerText = logTime.ToString(_dateTimeFormat);
                    xmlElement.SetAttributeNode(dateTime);

                    XmlAttribute type = document.CreateAttribute("Type");
                    type.InnerText = logType.ToString();
                    xmlElement.SetAttributeNode(type);

                    XmlAttribute logLevel = document.CreateAttribute("Level");
                    logLevel.InnerText = level.ToString();
                    xmlElement.SetAttributeNode(logLevel);

                    _rootNode.AppendChild(xmlElement);
                    // The whole document is rewritten on every entry, so the file holds every
                    // entry appended so far.
                    document.Save(_filename);

                    return true;
                }
                catch (Exception)
                {
                    // On failure the current file is set aside under a timestamped name and an
                    // empty log is started; RemoveAll also discards this entry.
                    string filename = Path.Combine(Path.GetDirectoryName(_filename),
                                                   string.Format("{0}{1}{2}", Path.GetFileNameWithoutExtension(_filename),
                                                                 DateTime.Now.ToFileTime(), Path.GetExtension(_filename)));
                    File.Move(_filename, filename);
                    File.Delete(_filename);
                    document.RemoveAll();
                    Loaded();

                    // LogManager turns this false into an exception.
                    return false;
                }
            }
        }
    }
}
