/*
 * Wraps one MNodeInfo as an editable row in the video-share node lists. Ip, Name and IsChecked
 * read and write the model object directly. Only superior nodes get a DateTimeOperator built from
 * the model's DateTimeA, and its command closes the time-keyboard popup. Deleting a row removes it
 * from the parent VideoShareOperator's collections and removes the model from the shared
 * MNodeInfoAssist list.
 */
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class NodeInfo : ConfigControl
    {
        private readonly MNodeInfo _nodeItem;
        private readonly MNodeInfoAssist _nodeA;

        public NodeInfo(MNodeInfo item, MNodeInfoAssist nodeA)
        {
            _prompt = "请在此输入";
            _nodeItem = item;
            _nodeA = nodeA;
            InitData();
        }

        protected override void InitData()
        {
            // Lower nodes skip this block and leave DateTimeOper null, so anything bound to it
            // must allow null.
            if (_nodeItem.Type == NodeType.Superior)
            {
                _dateTimeOper = new DateTimeOperator(_nodeItem.DateTimeA) { ParentObject = this };
                _dateTimeOper.ControlCommand =
                    new DelegateCommand(
                        param => ExSelectedDateTimeCommand());
            }

            base.InitData();
        }

        #region 当IP类型为IP:Port字符串,如127.0.0.1:8000
        public string Ip
        {
            get
            {
                return _nodeItem.Ip;
            }
            set
            {
                _nodeItem.Ip = value;
                NotifyChange("Ip");
            }
        }

        public string Name
        {
            get { return _nodeItem.Name; }
            set
            {
                _nodeItem.Name = value;
                NotifyChange("Name");
            }
        }

       
        #endregion


        /// <summary>
        /// 时间键盘默认的提示信息
        /// </summary>
        private string _prompt;
        public string Prompt
        {
            get { return _prompt; }
            set
            {
                _prompt = value;
                NotifyChange("Prompt");
            }
        }

        private bool _isNewItem;
        public bool IsNewItem
        {
            get { return _isNewItem; }
            set
            {
                // Unlike the other setters, this one raises no change notification, so the view
                // does not refresh when the value changes.
                _isNewItem = value;
            }
        }


        private bool _isDropOpen;
        /// <summary>
        ///时间键盘弹出框是否开启
        /// </summary>
        public bool IsDropOpen
        {
            get { return _isDropOpen; }
            set
            {
                _isDropOpen = value;
                NotifyChange("IsDropOpen");
            }
        }

        private DateTimeOperator _dateTimeOper;
        /// <summary>
        /// 键盘控件数据
        /// </summary>
        public DateTimeOperator DateTimeOper
        {
            get { return _dateTimeOper; }
            set
            {
                _dateTimeOper = value;
                NotifyChange("DateTimeOper");
            }
        }

        #region 产生反馈推送?
        public bool IsChecked
        {
            get { return _nodeItem.IsCheck; }
            set
            {
                _nodeItem.IsCheck = value;
                NotifyChange("IsChecked");
            }
        }


        #endregion

        #region 删除当前项
        protected override void ExDelCommand()
        {
            var vDControl = ParentObject as VideoShareOperator;
            // A row sits in only one of the two collections. The lower list is checked first, and
            // any row not found there is removed from the superior list.
            if (vDControl.LowerDataCollection.Contains(this))
            {
                vDControl.LowerDataCollection.Remove(this);
            }
            else
            {
                vDControl.SuperiorDataCollection.Remove(this);
            }

            // This changes only the in-memory list. The removal reaches the file when the parent's
            // OK command calls SaveData.
            _nodeA.NodeInfoList.Remove(_nodeItem);

            base.ExDelCommand();
        }
        #endregion

        #region 键盘按钮选中事件
        void ExSelectedDateTimeCommand()
        {
            DateTimeOper.NotifyChange("TimePrompt");

            IsDropOpen = false;
        }
        #endregion
    }
}
