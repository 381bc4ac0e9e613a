/*
 * One record entry as returned by a record query. It gives the file name, the begin and end times
 * and a type, all kept as strings. QueryRecordRelay holds an array of these entries.
 */
namespace BELLETO.Model.WELSANIX
{
    public class QueryRecordRInfo : RInfoBase
    {
        private string _file;
        private string _begintime;
        private string _endtime;
        private string _type;
        public string file
        {
            get => _file;
            set => _file = value;
        }
        /// <summary>
        /// The times are neither parsed nor compared here, so nothing checks their format or that
        /// begintime comes before endtime.
        /// </summary>
        public string begintime
        {
            get => _begintime;
            set => _begintime = value;
        }
        public string endtime
        {
            get => _endtime;
            set => _endtime = value;
        }
        /// <summary>
        ///回放返回0  停止回放返回1
        /// </summary>
        public string type
        {
            get => _type;
            set => _type = value;
        }
    }
}
