/*
 * Base for helpers that keep an object graph in an XML file. The constructor reads the
 * ModelDataSaveType setting from GlobalManager.ConfigM, passing "Local" along with the key, and
 * parses it into SaveConfigTypes. In Local mode the given name is kept as a file path, and in
 * Server mode as a key. A subclass sets SourceType, and optionally Types, then calls Load to fill
 * Source; later its SaveData override assigns Source and calls Save. Save raises IsRefresh, which
 * stays set until a consumer calls SetRefreshed.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using BELLETO.Model.Common;
namespace BELLETO.Model.Data
{
    [Serializable]
    public abstract class MAConfigAssist
    {
        private SaveConfigTypes _saveConfigType;
        private String _fileName;
        private String _serverKey;
        /// <summary>
        /// Extra types for the XML serializer; when null, the SerializeCom overloads without a type
        /// list are used.
        /// </summary>
        private Type[] _types;
        private Object _source;
        /// <summary>
        /// Root type used for deserialization; it must be set before Load runs.
        /// </summary>
        private Type _sourceType;
        private bool _isRefresh;

        public abstract bool SaveData();
        protected MAConfigAssist(string filename)
        {
            string saveType = GlobalManager.ConfigM["ModelDataSaveType", "Local"];
            // Enum.Parse is case-sensitive here and throws ArgumentException if the setting names
            // no member.
            SaveConfigType = (SaveConfigTypes)Enum.Parse(typeof(SaveConfigTypes), saveType);
            if (SaveConfigType == SaveConfigTypes.Local)
                FileName = filename;
            else if (SaveConfigType == SaveConfigTypes.Server)
                ServerKey = filename;
        }

        public SaveConfigTypes SaveConfigType
        {
            get { return _saveConfigType; }
            set { _saveConfigType = value; }
        }
        private String FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        private String ServerKey
        {
            get { return _serverKey; }
            set { _serverKey = value; }
        }
        protected Type[] Types
        {
            get { return _types; }
            set { _types = value; }
        }
        public object Source
        {
            get { return _source; }
            protected set { _source = value; }
        }

        protected Type SourceType
        {
            get { return _sourceType; }
            set { _sourceType = value; }
        }

        [XmlIgnore]
        public bool IsRefresh
        {
            get { return _isRefresh; }
            private set { _isRefresh = value; }
        }


        /// <summary>
        /// IsRefresh is set before the mode is checked, so it becomes true even when this returns
        /// false, as the Server and DB branches do.
        /// </summary>
        protected bool Save()
        {
            IsRefresh = true;
            switch (SaveConfigType)
            {
                case SaveConfigTypes.Local:
                    return Types == null
                        ? SerializeCom.XmlSerialize(FileName, Source)
                        : SerializeCom.XmlSerialize(FileName, Source, Types);
                case SaveConfigTypes.Server:
                    return false;
                case SaveConfigTypes.DB:
                    return false;
                default:
                    break;
            }
            return false;
        }
        /// <summary>
        /// Creates the file's directory when it is missing, so a later Save can write there. A bare
        /// file name gives an empty directory, which the whitespace check skips.
        /// </summary>
        protected void Load()
        {
            String dir = Path.GetDirectoryName(FileName);
            if (!String.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // A missing file leaves Source null; subclasses replace null with an empty value.
            if (!File.Exists(FileName))
            {
                Source = null;
                return;
            }
            // Only Local mode reads the file; the other modes leave Source unchanged.
            switch (SaveConfigType)
            {
                case SaveConfigTypes.Local:
                    Source = Types != null
                        ? SerializeCom.XmlDeSerialize(FileName, SourceType, Types)
                        : SerializeCom.XmlDeSerialize(FileName, SourceType);
                    break;
                case SaveConfigTypes.Server:
                    break;
                case SaveConfigTypes.DB:

                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Clears the flag that Save raised, so the next Save can be told apart.
        /// </summary>
        public void SetRefreshed()
        {
            IsRefresh = false;
        }

    }
}
