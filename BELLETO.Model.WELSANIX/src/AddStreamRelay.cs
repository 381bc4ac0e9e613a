/*
 * Reply shape for an add-stream request, whose payload carries only the inherited code and msg.
 */
namespace BELLETO.Model.WELSANIX
{
    public class AddStreamRelay : RelayBase
    {
        private AddStreamRInfo _addStream;

        public AddStreamRInfo AddStream
        {
            get => _addStream;
            set => _addStream = value;
        }
    }
    public class AddStreamRInfo : RInfoBase
    {
    }
}
