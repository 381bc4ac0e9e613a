/*
 * Listens for the application-wide ServerOSDEvent from construction onward and passes each payload
 * to the server OSD device control.
 */
using System.Linq;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

namespace BELLETO.ViewModel.Main
{
    public class ServerOSDControl
    {

        #region ==字段==

        private readonly int _playerHD;

        private readonly MIServerOSDControl _osdCtl;

        #endregion

        #region ==构造函数==

        public ServerOSDControl(MIServerOSDControl osdCtl)
        {
            _playerHD = osdCtl.PlayHandle;
            _osdCtl = osdCtl;

            // The subscription is made per instance, so every instance forwards each published
            // event to its own control.
            GlobalManager.EventAggreator.GetEvent<ServerOSDEvent>().Subscribe(SetOSD);
        }

        #endregion

        #region ==方法==

        /// <summary>
        /// Expects element 0 to be an integer text and element 1 "True" or "False"; a shorter array
        /// or unparsable text makes the handler throw.
        /// </summary>
        private void SetOSD(string[] info)
        {
            var list = info.ToList();
            var maxLength = int.Parse(list[0]);
            var isOn = bool.Parse(list[1]);
            _osdCtl.SetServerOSD(maxLength, isOn);
        }
        #endregion

    }

    /// <summary>
    /// Event whose payload is the string array parsed by SetOSD.
    /// </summary>
    public class ServerOSDEvent : ValroRio.Event.CompositePresentationEvent<string[]>
    {

    }
}
