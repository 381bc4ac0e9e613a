/*
 * Carries an array of QueryRecordRInfo entries, so one reply can list many records.
 */
namespace BELLETO.Model.WELSANIX
{
    public class QueryRecordRelay: RelayBase
    {
        private QueryRecordRInfo[] _queryRecord;
        public QueryRecordRInfo[] QueryRecord
        {
            get => _queryRecord;
            set => _queryRecord = value;
        }
    }
}
