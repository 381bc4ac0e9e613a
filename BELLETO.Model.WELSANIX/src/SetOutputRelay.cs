/*
 * Wraps a SetOutputRInfo under the SetOutput property of a RelayBase.
 */
namespace BELLETO.Model.WELSANIX
{
    public class SetOutputRelay : RelayBase
    {
        private SetOutputRInfo _setOutput;
        public SetOutputRInfo SetOutput
        {
            get => _setOutput;
            set => _setOutput = value;
        }

    }
}
