/*
 * Loads and saves the user's favorites as JSON text stored on the server through the net SDK.
 * InitUserData first builds a fresh empty root and then fetches the stored text. Only if that text
 * carries the marker does it replace UserData with the deserialized copy and rebuild the entity
 * tree. AddUserData serializes UserData, wraps it in the marker at both ends and writes it back.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;

namespace BELLETO.Model.PVGSDK
{
    public  class MUserDataAssist : MIUserDataAssist
    {
        private MIUserData _userData;
        private MIServer _hostServer;

        public MIUserData UserData
        {
            get { return _userData; }
            set { _userData = value;}
        }
        public MIServer HostServer
        {
            get { return _hostServer; }
            set { _hostServer = value; }
        }
        public MUserDataAssist(MIServer server)
        {
            HostServer = server;
            UserData = new MUserData() { Parent = this ,Server = server };
        }

        public void InitUserData()
        {
            InitFavorites();
            // The first read uses a 65535-character buffer. On that error code the read is
            // repeated once, using the length the SDK reported.
            int len = ushort.MaxValue;
            int dataLength;
            StringBuilder sb = new StringBuilder(len);
            int errorCode = NP_NetSDK.NP_NET_GetUserData(HostServer.Handle, sb, len, out dataLength);
            //长度不够
            if (errorCode == -20033)
            {
                len = dataLength;
                sb = new StringBuilder(len);
                errorCode = NP_NetSDK.NP_NET_GetUserData(HostServer.Handle, sb, len, out dataLength);
            }
            //看看选是否回去数据.如果没有根本不需要管
            if (!ErrorHelper.TestErrorNum(errorCode, ""))
                return;
            //提取数据//校验标志
            if(!sb.ToString().Contains("@BELLETO@"))
               return;
            //提取数据
            DeSerializeData(sb, dataLength);
            //从服务器获取具体数据来生成实体数据
            InitEntityData();
        }

        public void AddUserData()
        {
            string json = SerializeData();
            //添加标识符头尾.方便识别
            json = json.Insert(0, "@BELLETO@");
            json = json.Insert(json.Length, "@BELLETO@");


            StringBuilder sb = new StringBuilder(json);
            // The length sent to the SDK comes from SerializeCom.GetLength, not from the string's
            // Length.
            int dataLength = SerializeCom.GetLength(json);
            int errorCode = NP_NetSDK.NP_NET_SetUserData(HostServer.Handle, sb, dataLength);


            if (!ErrorHelper.TestErrorNum(errorCode, ""))
                return;

        }





        void DeSerializeData(StringBuilder sb, int dataLength)
        {
            string fromString = sb.ToString();

            String[] Splite = Regex.Split(fromString, "@BELLETO@", RegexOptions.IgnoreCase);
            // Any count other than three, such as when the marker also appears inside the JSON
            // text, leaves the current UserData unchanged.
            if (Splite.Length != 3)
                return;
            fromString = Splite[1];

            MUserData data = JsonConvert.DeserializeObject<MUserData>(fromString, new InheritConverter<MIFavoritesData>());
            if (data != null)
            {
                // Parent and Server are excluded from JSON, so they are reattached here before the
                // copy replaces UserData.
                data.Parent = this;
                data.Server = HostServer;
                UserData = data;
            }
        }

        string SerializeData()
        {
            return SerializeCom.SerializeObject(UserData);
        }

        void InitFavorites()
        {
            UserData.Favorister.InitRoot(HostServer);
        }

        private void InitEntityData()
        {
            UserData.Favorister.InitEntityRoot(HostServer);
        }
    }
}
