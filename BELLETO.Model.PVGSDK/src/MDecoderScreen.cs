/*
 * Opens a live feed on a decoder output. OpenEncoder asks the network SDK, through the encoder's
 * host server handle, to transfer the stream named by the encoder's ObjName to the Decoder
 * entity's ObjName. A passing return code yields a control bound to the same Decoder, otherwise
 * null, so Decoder must be assigned before OpenEncoder is called.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MDecoderScreen : MIDecoderScreen, MIVideoWin
    {
        /// <summary>
        ///     打开指定编码器的实时媒体链接
        /// </summary>
        /// <param name="encoder">实体</param>
        /// <returns>媒体实例</returns>
        public MIRealTimeControl OpenEncoder(MIEntity encoder)
        {
            var result = NP_NetSDK.NP_NET_StartTransfer(encoder.HostServer.Handle, encoder.ObjName, Decoder.ObjName);
            if (ErrorHelper.TestErrorNum(result, ""))
            {
                return new MDecoderRTControl {Decoder = Decoder};
            }
            return null;
        }

        public MIPlaybackControl OpenServerRecord(MManageServerRecordInfo serverRecordInfo)
        {
            return null;
        }

        public MIPlaybackControl OpenLocalRecord(MRecord localRecord)
        {
            return null;
        }

        #region 属性

        public int Hwnd { get; set; }

        public MIEntity Decoder { get; set; }

        #endregion
    }
}
