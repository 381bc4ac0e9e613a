using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ValroRio.Event
{
    /// <summary>
    /// A settings file of "key=value" lines. The file is read when the manager is created; every set
    /// writes the whole file at once, creating its folder when missing.
    /// </summary>
    public class ConfigManager
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public ConfigManager(string path)
        {
            _path = path;
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int index = line.IndexOf('=');
                if (index > 0)
                    _values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
            }
        }

        /// <summary>
        /// The value stored under key, or null when there is none.
        /// </summary>
        public string this[string key]
        {
            get { return this[key, null]; }
            set
            {
                lock (_values)
                {
                    _values[key] = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// The value stored under key, or defaultValue when there is none; a set stores the value.
        /// </summary>
        public string this[string key, string defaultValue]
        {
            get
            {
                lock (_values)
                {
                    string value;
                    return _values.TryGetValue(key, out value) ? value : defaultValue;
                }
            }
            set { this[key] = value; }
        }

        private void Save()
        {
            string dir = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            var lines = new List<string>();
            foreach (var pair in _values)
                lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(_path, lines, Encoding.UTF8);
        }
    }
}
