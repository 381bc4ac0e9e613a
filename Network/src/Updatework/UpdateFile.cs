/*
 * Models one update file as an XML-serializable record that holds only its name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Network.Updatework
{
    [XmlRoot("updateFile")]
    public class UpdateFile
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to deserialize this type.
        /// </summary>
        public UpdateFile()
        {

        }

        public UpdateFile(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// Builds a new three-entry list on each call, so changes a caller makes never reach other
        /// callers.
        /// </summary>
        public static List<UpdateFile> GetSelfFiles()
        {
            return new List<UpdateFile>(3) {   
                 new UpdateFile("PE3Update.exe") , 
                 new UpdateFile("BrilaVia.ViewModel.dll") , 
                 new UpdateFile("Network.dll") };
        }

        public string FileName { get; set; }
    }
}
