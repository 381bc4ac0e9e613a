/*
 * Manages the video-share settings: the superior and lower node lists, two enable flags and the
 * local port. InitData loads nodes into an MNodeInfoAssist from ConfigSave\NodeInfo.xml, wraps
 * each node in a NodeInfo row and sorts the rows by type. Checked nodes are also collected into
 * GlobalVMData.VideoShareNodeInfo. The constructor creates the global signaling control, starts it
 * on that list and routes every received message here. OK saves the flags and nodes, reloads them
 * and restarts receiving, while Cancel only reloads.
 */
using System.Linq;
using System.Windows;
using BELLETO.Model.Common;
using BELLETO.Model.VideoShare;
using System.Windows.Input;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class VideoShareOperator : ConfigControl
    {
        private MNodeInfoAssist _nodeInfoA;
        private bool _isSuperior;
        private bool _isLower;
        private int _localPort;

        public VideoShareOperator()
        {
            InitData();
            //开启接收消息
            GlobalVMData.SignalingControl = new MSignalingControl();
            GlobalVMData.SignalingControl.StartReceive(GlobalVMData.VideoShareNodeInfo);
            GlobalVMData.SignalingControl.ReceiveAction += SignalingControlReceiveAction;//无论是哪个节点反馈的消息，全部用当前节点接收
        }

       
        /// <summary>
        /// 接收信令反馈动作
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="item">节点对方ip</param>
        void SignalingControlReceiveAction(string obj, MNodeInfo item)
        {
 #region 临时处理

            // The received text is parsed as XML, written to ./aaa.xml in the working directory,
            // then deserialized from that file into a Message. Setting XmlResolver to null stops
            // the document from resolving external resources.
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(obj);
            xml.Save("./aaa.xml");
            Message msg = SerializeCom.XmlDeSerialize("./aaa.xml", typeof(Message),
                                                       new[] { typeof(Message), typeof(Params) }) as Message;
 #endregion
            if (item.Ip.Substring(0, item.Ip.Length - (item.Ip.Length - item.Ip.IndexOf(":"))) != msg.Params.LocalIPAddress)
            {
            }
            else
            {
                GlobalBinding.Instance.StatusOper.EventWarnOper.OnEventLogNotify(msg, item);
            }
        }


        #region 配置文件路径
        private readonly string _nodeInfoPtah = System.AppDomain.CurrentDomain.BaseDirectory + @"ConfigSave\NodeInfo.xml";
        #endregion


        #region 初始化数据
        protected override void InitData()
        {
            // Each load creates a new assist, and the Clear calls below drop the rows that still
            // point at the old one.
            _nodeInfoA = new MNodeInfoAssist(_nodeInfoPtah);

            _isSuperior = bool.Parse(GlobalManager.ParamM["IsSuperior", "False"]);
            _isLower = bool.Parse(GlobalManager.ParamM["IsLower", "False"]);
            _localPort = int.Parse(GlobalManager.ParamM["LocalPort", "11119"]);

            LowerDataCollection.Clear();
            SuperiorDataCollection.Clear();
            var nodeList = _nodeInfoA.NodeInfoList;
            // The list is rebuilt from scratch so that it holds exactly the checked nodes, because
            // the signaling control is started with it.
            GlobalVMData.VideoShareNodeInfo.Clear();
            foreach (var item in nodeList)
            {
                // The initializer passes the model's own values back through NodeInfo's setters,
                // which write them into the same model and raise change notifications.
                var para = new NodeInfo(item, _nodeInfoA)
                {
                    Name = item.Name,
                    Ip = item.Ip,
                    IsChecked = item.IsCheck,
                    ParentObject = this
                };

                // A node of any other type gets no row, but it still joins VideoShareNodeInfo
                // below if it is checked.
                switch (item.Type)
                {
                    case NodeType.Superior:
                        SuperiorDataCollection.Add(para);
                        break;
                    case NodeType.Lower:
                        LowerDataCollection.Add(para);
                        break;
                }
                if (item.IsCheck)
                    GlobalVMData.VideoShareNodeInfo.Add(item);

            }

            base.InitData();
        }
        #endregion

        #region 是否开启视频共享
        public bool IsSuperior
        {
            get { return _isSuperior; }
            set
            {
                _isSuperior = value;
                // Toggling the flag checks or unchecks every superior row and writes through to
                // each model's IsCheck, overriding the choices made per row.
                OnIsSuperiorChanged();
                NotifyChange("IsSuperior");
            }
        }

        private void OnIsSuperiorChanged()
        {
            foreach (NodeInfo item in SuperiorDataCollection)
            {
                item.IsChecked = _isSuperior;
            }
        }
        #endregion

        #region 是否开启视频共享
        public bool IsLower
        {
            get { return _isLower; }
            set
            {
                _isLower = value;
                OnIsLowerChanged();
                NotifyChange("IsLower");
            }
        }

        private void OnIsLowerChanged()
        {
            foreach (NodeInfo item in LowerDataCollection)
            {
                item.IsChecked = _isLower;
            }
        }
        #endregion

        #region 本机IP
        public string LocalIp
        {
            get { return GlobalVMData.LocalIPAddress; }
        }
        #endregion

        #region 本机通信端口
        public int LocalPort
        {
            get { return _localPort; }
            set
            {
                _localPort = value;
                NotifyChange("LocalPort");
            }
        }
        #endregion

        #region 上级节点
        private ControlDataCollection _superiorDataCollection;
        public ControlDataCollection SuperiorDataCollection
        {
            get { return _superiorDataCollection ?? (_superiorDataCollection = new ControlDataCollection()); }
        }

        private ICommand _addSuperiorCommand;
        public ICommand AddSuperiorCommand
        {
            get
            {
                return _addSuperiorCommand ?? (_addSuperiorCommand = new DelegateCommand(
                    param => ExAddSuperiorCommand()));
            }
        }

        void ExAddSuperiorCommand()
        {
            // A new row is added only when no existing row has both a blank Ip and a blank Name,
            // so at most one empty superior row exists. The new node starts checked.
            if (SuperiorDataCollection.Count(x => string.IsNullOrWhiteSpace(((NodeInfo)x).Ip) && string.IsNullOrWhiteSpace(((NodeInfo)x).Name)) > 0)
            {
            }
            else
            {
                var item = new MNodeInfo { Type = NodeType.Superior, IsCheck = true };
                var para = new NodeInfo(item, _nodeInfoA)
                {
                    ParentObject = this
                };
                _nodeInfoA.NodeInfoList.Add(item);
                SuperiorDataCollection.Add(para);
            }

        }
        #endregion

        #region 下级节点
        private ControlDataCollection _lowerDataCollection;
        public ControlDataCollection LowerDataCollection
        {
            get { return _lowerDataCollection ?? (_lowerDataCollection = new ControlDataCollection()); }
        }

        private ICommand _addLowerCommand;
        public ICommand AddLowerCommand
        {
            get
            {
                return _addLowerCommand ?? (_addLowerCommand = new DelegateCommand(
                    param => ExAddLowerCommand()));
            }
        }

        private void ExAddLowerCommand()
        {
            if (LowerDataCollection.Count(x => string.IsNullOrWhiteSpace(((NodeInfo)x).Ip) && string.IsNullOrWhiteSpace(((NodeInfo)x).Name)) > 0)
            {
            }
            else
            {
                var item = new MNodeInfo { Type = NodeType.Lower, IsCheck = true};
                var para = new NodeInfo(item, _nodeInfoA)
                {
                    ParentObject = this
                };
                _nodeInfoA.NodeInfoList.Add(item);
                LowerDataCollection.Add(para);
            }
        }
        #endregion

        #region 保存按钮事件
        protected override void ExOKCommand()
        {
            GlobalManager.ParamM["IsSuperior", "False"] = IsSuperior.ToString();
            GlobalManager.ParamM["IsLower", "False"] = IsLower.ToString();
            GlobalManager.ParamM["LocalPort", "11119"] = LocalPort.ToString();
            // SaveData must run before InitData, which builds a new assist from the same path. In
            // the reverse order the reload would discard the unsaved edits.
            _nodeInfoA.SaveData();
            InitData();
            // Receiving is restarted because InitData has just refilled VideoShareNodeInfo with
            // the currently checked nodes.
            GlobalVMData.SignalingControl.StartReceive(GlobalVMData.VideoShareNodeInfo);
            base.ExOKCommand();
        }
        #endregion

        #region 取消按钮事件
        protected override void ExCancleCommand()
        {

            InitData();

            base.ExCancleCommand();
        }
        #endregion
    }
}
