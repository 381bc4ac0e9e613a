/*
 * XML-serializable record holding one file name, with "updateFile" as the root element name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BELLETO.ViewModel.Main
{
    [XmlRoot("updateFile")]
    public class UpdateFile
    {
        private string _filename;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create instances while deserializing.
        /// </summary>
        public UpdateFile()
        {
        }

        public UpdateFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName
        {
            get { return _filename; }
            set { _filename = value; }
        }

        /// <summary>
        /// Each call builds a new list of three entries.
        /// </summary>
        public static List<UpdateFile> GetSelfFiles()
        {
            return new List<UpdateFile>() { new UpdateFile("PE3Update.exe"), new UpdateFile("BrilaVia.ViewModel.dll"), new UpdateFile("Network.dll") };
        }

    }
}
