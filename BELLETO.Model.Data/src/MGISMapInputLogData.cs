/*
 * Read-only pair of a map name and a message, fixed by the constructor with no way to change them
 * later.
 */
namespace BELLETO.Model.Data
{
    public class MGISMapInputLogData
    {
        private string _mapName;
        private string _msg;

        public MGISMapInputLogData(string name,string msg)
        {
            _mapName = name;
            _msg = msg;
        }

        public string MapName { get { return _mapName; } }
        public string Msg { get { return _msg; } }
    }
}
