using System;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// 服务相关的访问接口工厂
    /// </summary>
    public sealed class ServiceFactory
    {
        #region private字段

        private static string _strUrl = "{0}://{1}:{2}/{3}";
        private static string _remotingType = "tcp";//Remoting通讯，tcp/http
        private static string _remotingAddress = "127.0.0.1";//Remoting服务器地址
        /// <summary>
        /// These settings are process-wide statics, so changing one affects every later call to
        /// CreateTvWallControl.
        /// </summary>
        private static int _remotingPort = 30001;//Remoting服务器端口

        #endregion private字段

        #region public属性

        /// <summary>
        /// Remoting通讯类型
        /// </summary>
        public static string RemotingType
        {
            get { return _remotingType; }
            set { _remotingType = value; }
        }
        /// <summary>
        /// *Remoting服务器地址
        /// </summary>
        public static string RemotingAddress
        {
            get { return _remotingAddress; }
            set { _remotingAddress = value; }
        }
        /// <summary>
        /// *Remoting服务器端口
        /// </summary>
        public static int RemotingPort
        {
            get { return _remotingPort; }
            set { _remotingPort = value; }
        }

        #endregion public属性

        #region static method

        /// <summary>
        /// 创建解码服务接口实例
        /// </summary>
        /// <param name="remotingAddress"></param>
        /// <param name="remotingPort"></param>
        /// <returns></returns>
        public static TvWallControl CreateTvWallControl(string remotingAddress, int remotingPort)
        {
            TvWallControl dcs = null;
            try
            {
                if (dcs == null)
                {
                    // The scheme comes from the stored RemotingType even when the address and port
                    // are passed in explicitly.
                    string strUrl = string.Format(_strUrl, _remotingType, remotingAddress, remotingPort, "TvWallControl");
                    dcs = (TvWallControl)Activator.GetObject(typeof(TvWallControl), strUrl);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
            return dcs;
        }
        /// <summary>
        /// 创建解码服务接口实例（已确定服务器地址）
        /// </summary>
        /// <returns></returns>
        public static TvWallControl CreateTvWallControl()
        {
            return CreateTvWallControl(_remotingAddress, _remotingPort);
        }

        #endregion static method
    }
}
