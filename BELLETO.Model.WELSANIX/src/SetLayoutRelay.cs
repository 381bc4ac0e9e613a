/*
 * Wraps a SetLayoutRInfo under the SetLayout property of a RelayBase.
 */
namespace BELLETO.Model.WELSANIX
{
    public class SetLayoutRelay: RelayBase
    {
        private SetLayoutRInfo _setLayout;
        public SetLayoutRInfo SetLayout
        {
            get => _setLayout;
            set => _setLayout = value;
        }
    }
}
