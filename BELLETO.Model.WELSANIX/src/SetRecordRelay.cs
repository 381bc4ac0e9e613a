/*
 * Wraps a SetRecordRInfo under the SetRecord property of a RelayBase.
 */
namespace BELLETO.Model.WELSANIX
{
    public class SetRecordRelay: RelayBase
    {
        private SetRecordRInfo _setRecord;
        public SetRecordRInfo SetRecord
        {
            get => _setRecord;
            set => _setRecord = value;
        }

    }
}
