/*
 * Gives access to a remote decoder reached by IP address and port. A single TV wall control is
 * created on first need and shared by every channel object handed out. The channel list is rebuilt
 * on each read from the screen count the control reports.
 */
using System;
using System.Collections.Generic;
using Calrolia.DecoderService;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.MDSDK
{
    public class MMultiDecoder : MIMultiDecoder
    {
        /// <summary>
        /// Built once from IPAddress and Port and then reused, so changing either afterwards has no
        /// effect on it.
        /// </summary>
        private TvWallControl _tvWallControl;
        public MMultiDecoder(string ipAddress, int port)
        {
            IPAddress = ipAddress;
            Port = port;
        }
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public List<MIMDChannel> MDChannels
        {
            get
            { return
                GetAllMDChannel(); }
        }
        public string MultiDecoderType
        {
            get
            {
                return "MD880";
            }
            
        }

        private int _channelCount;
        public int ChannelCount
        {
            get
            {
                // Each read queries the device again, which overwrites any value assigned through
                // the setter.
                _channelCount =GetChannelCount();
                return _channelCount;

            }
            set
            {
                _channelCount = value;
            }
        }
        public MIMDChannel CreateMDChannel(int channelID)
        {
            CreateMultiControl();
            MIMDChannel channel =
                new MMDChannel(channelID, _tvWallControl);
            return channel;
        }

        #region Helper Methods
        private void CreateMultiControl()
        {
            if (_tvWallControl == null)
                _tvWallControl = ServiceFactory.CreateTvWallControl(IPAddress,Port);
        }
        private int GetChannelCount()
        {
            CreateMultiControl();
            int result;
            try
            {
               result= _tvWallControl.GetDecoderScreenCount();
            }
            catch (Exception)
            {
                // -1 marks a failed query, so GetAllMDChannel then builds an empty list.
                result = -1;
            }
            
            return result;
        }
        private List<MIMDChannel> GetAllMDChannel()
        {
            List<MIMDChannel> mDChannels = new List<MIMDChannel>();
            // ChannelCount is re-read at each loop test, so a device with 4 screens is queried
            // five times and gets IDs 0 to 3. That first read also creates the control used below.
            for (int i = 0; i < ChannelCount; i++)
            {
                MMDChannel mDChannel = new MMDChannel(i, _tvWallControl);
                mDChannels.Add(mDChannel);
            }
            return mDChannels;
        }
        #endregion

        #region Implement Interface
        public bool ConnectMultiDecoder()
        {
            CreateMultiControl();
            // Returns true without contacting the device, since only the control object is
            // created.
            return true;
        }
        #endregion
    }

}
