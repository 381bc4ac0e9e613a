/*
 * Holds the conditions for a server log query and wraps each returned log record as one Excel row.
 * LogTypeInfos is one node of a two-level type tree. CreateTypes builds an operator root and an
 * event root, each keyed int.MaxValue, with one child per type from the assist. As children are
 * checked or unchecked, the handlers keep a comma-joined key string and a display string of names
 * in step, and IsSelectedAll resets both when the root's check-all state changes. CreateQueryInfo
 * turns the active branch's times, entity, user fields and keys into an event or operator query
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NPOI.SS.UserModel;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;
using System.Windows.Input;


namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 日志类型信息类。
    /// </summary>
    public class LogTypeInfos : ConfigControl
    {

        /// <summary>
        /// Type code that ends up in the query key string; both roots use int.MaxValue here to mean
        /// all types.
        /// </summary>
        private int _key;
        /// <summary>
        /// 键。
        /// </summary>
        public int Key
        {
            get { return _key; }
            set
            {
                _key = value;
                NotifyChange();
            }
        }

        private string _value;
        /// <summary>
        /// 值。
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Fixed in the constructor: true puts the node in the operator-log tree, false in the
        /// event-log tree, and IsSelectedAll uses it to choose which selection strings to update.
        /// </summary>
        private bool isOperator;
        public bool IsOperator
        {
            get { return isOperator; }
        }
        /// <summary>
        /// 日志类型信息初始化。
        /// </summary>
        /// <param name="value">值。</param>
        /// <param name="key">键。</param>
        /// <param name="logType"> True为操作日志，False为事务日志。</param>
        public LogTypeInfos(int key, string value, bool logType)
        {
            // Backing fields are written without NotifyChange, and the node starts unchecked.
            _key = key;
            _value = value;
            base.IsChecked = false;
            isOperator = logType;
        }
    }

    /// <summary>
    /// Server日志信息类。
    /// <remarks>为Sheet单表定义，表中的每一条数据在Excel中对应一列。</remarks>
    /// </summary>
    public abstract class ServerLog : ConfigControl
    {
        /// <summary>
        /// Model record behind the row; Server, Time, client and Desciption read through to it, and
        /// Server and Time also write back to it.
        /// </summary>
        protected readonly MServerLog _serverLog;

        protected ServerLog(MServerLog serverLog)
        {
            if (serverLog != null) _serverLog = serverLog;
        }

        /// <summary>
        /// Row number kept on the view model rather than on the record; ServerLogOperator sets it,
        /// with 1 for the newest log after sorting.
        /// </summary>
        private long _index;
        /// <summary>
        /// 行号。
        /// </summary>
        [ExcelColumn(CellType.Numeric, ColumnName = "行号", Index = 0)]
        public long Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 服务器名。
        /// </summary>
        [ExcelColumn(CellType.String, ColumnName = "服务器名", Index = 1)]
        public string Server
        {
            get
            {
                return _serverLog.Server;
            }
            set
            {
                _serverLog.Server = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 日志时间。
        /// </summary>
        [ExcelColumn(CellType.String, ColumnName = "日志时间", Index = 2)]
        public string Time
        {
            get
            {
                return _serverLog.Time;
            }
            set
            {
                _serverLog.Time = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 操作ip。
        /// </summary>
        [ExcelColumn(CellType.String, ColumnName = "操作电脑IP", Index = 5)]
        public string client
        {
            get
            {
                // IP and description are read-only and come straight from the model record.
                return _serverLog.client;
            }
        }

        /// <summary>
        /// 详细描述。
        /// </summary>
        [ExcelColumn(CellType.String, ColumnName = "详细描述", Index = 6)]
        public string Desciption
        {
            get
            {
                return _serverLog.Desciption;
            }
        }
    }

    /// <summary>
    /// Event-log row; the sheet attribute gives the Excel sheet name used when rows of this type
    /// are exported.
    /// </summary>
    [ExcelSheetAttribute("事件日志")]
    public class ServerEventLog : ServerLog
    {
        MEventLog EventLog
        {
            // The cast holds because the only constructor takes an MEventLog.
            get { return (MEventLog)_serverLog; }
        }
        public ServerEventLog(MEventLog miServerlog) :
            base(miServerlog)
        {
           
        }
    }



    /// <summary>
    /// Server日志查询条件操作器。
    /// </summary>
    public class LogConditionOperator : ConfigControl
    {
        /// <summary>
        /// Only entities of this type can be chosen as the query object; CreateQueryInfo rejects
        /// any other with an error string.
        /// </summary>
        private const EntityTypes _entityType = EntityTypes.Encoder;


        /// <summary>
        /// Sentinel buttons meaning all entities; the EntityOperO and EntityOperE getters create
        /// them, and CreateQueryInfo and ResetData compare against them by reference.
        /// </summary>
        private ButtonControlData _allEntitySelectO;
        private ButtonControlData _allEntitySelectE;
        // 一级分类全选字符串
        private string _isSelectedAllTypeOpKeys;
        /// <summary>
        /// Key strings are joined with an ASCII comma and become the selected type sent by
        /// CreateQueryInfo; value strings are joined with a full-width comma and only feed the
        /// display text. A pair is null after its root is unchecked, and ExLogTypeString rebuilds
        /// it when needed.
        /// </summary>
        private string _isSelectedAllTypeEvKeys;
        private string _isSelectedAllTypeOpValues;  // 操作类型一级分类全选字符串
        private string _isSelectedAllTypeEvValues;      // 事件类型一级分类全选字符串

        /// <summary>
        /// Both query windows default to the last ten days up to now, stored in the same yyyy-MM-dd
        /// HH:mm:ss form the time setters produce; the operator branch starts active.
        /// </summary>
        public LogConditionOperator()
        {
            _isOperatorLog = true;

            DateTime dt;
            dt = DateTime.Now;
            dt = dt.AddDays(-10);
            _beginTimeO = dt.ToString("yyyy-MM-dd HH:mm:ss");

            dt = DateTime.Now;
            _endTimeO = dt.ToString("yyyy-MM-dd HH:mm:ss");

            dt = DateTime.Now;
            dt = dt.AddDays(-10);
            _beginTimeE = dt.ToString("yyyy-MM-dd HH:mm:ss");

            dt = DateTime.Now;
            _endTimeE = dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private bool _isOperatorLog;
        /// <summary>
        /// 是否是操作日志。
        /// </summary>
        public bool IsOperatorLog
        {
            get { return _isOperatorLog; }
            set
            {
                _isOperatorLog = value;
                // IsTypeChanged fires before the property change is announced; ServerLogOperator
                // answers it by clearing all loaded rows and page buttons.
                ExIsTypeChanged();
                NotifyChange("IsOperatorLog");
            }
        }

        private bool _isEventLog;
        /// <summary>
        /// 是否是事务日志。
        /// </summary>
        public bool IsEventLog
        {
            get { return _isEventLog; }
            set
            {
                // CreateQueryInfo, ResetData and TestData branch on this flag, while
                // ExLogTypeString branches on IsOperatorLog instead.
                _isEventLog = value;
                ExIsTypeChanged();
                NotifyChange("IsEventLog");
            }
        }

        private string _beginTimeO;
        /// <summary>
        /// 查询操作日志的开始时间。
        /// </summary>
        public string BeginTimeO
        {
            get
            {
                return _beginTimeO;
            }
            set
            {
                DateTime dt;
                // Text that does not parse leaves the stored time unchanged, but NotifyChange
                // still runs. A parsed value is rewritten as yyyy-MM-dd HH:mm:ss, so a date with
                // no time part becomes midnight.
                if (DateTime.TryParse(value, out dt)) _beginTimeO = dt.ToString("yyyy-MM-dd HH:mm:ss");
                NotifyChange();
            }
        }

        private string _endTimeO;
        /// <summary>
        /// 查询操作日志的结束时间。
        /// </summary>
        public string EndTimeO
        {
            get
            {
                return _endTimeO;
            }
            set
            {
                DateTime dt;
                // Same parsing rule as BeginTimeO.
                if (DateTime.TryParse(value, out dt)) _endTimeO = dt.ToString("yyyy-MM-dd HH:mm:ss");
                NotifyChange();
            }
        }

        private EntityOperator _entityOperO;
        /// <summary>
        /// 操作日志实体操作器（选择查询实体的操作器）。
        /// </summary>
        public EntityOperator EntityOperO
        {
            get
            {
                // Lazily builds the operator-side entity picker together with its sentinel.
                // CreateQueryInfo reads _entityOperO and _allEntitySelectO directly, so this
                // getter has to have run before a query is built.
                if (_entityOperO == null)
                {
                    _allEntitySelectO = new ButtonControlData()
                    {
                        ControlName = "全部"
                    };
                    _entityOperO = new EntityOperator(_allEntitySelectO, _entityType);
                }
                return _entityOperO;
            }
            set
            {
                _entityOperO = value;
                NotifyChange();
            }
        }

        private string _userName;
        /// <summary>
        /// 操作者名。
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                NotifyChange();
            }
        }

        private int _userLevel;
        /// <summary>
        /// 待查的最高日志级别（0，1，2，3，4）。
        /// </summary>
        public int UserLevel
        {
            // TestData rejects negative values for operator queries; ServerLogOperator seeds this
            // from the logged-in user's level.
            get { return _userLevel; }
            set
            {
                _userLevel = value;
                NotifyChange();
            }
        }

        private string _selectedOpType;
        /// <summary>
        /// 已选的所有操作时间类型。
        /// </summary>
        public string SelectedOpType
        {
            // Comma-joined keys of the checked operator types, or the root key when all are
            // selected, which CreateQueryInfo treats as no type filter.
            get { return _selectedOpType; }
        }

        private string _displayOTypeInfos;
        /// <summary>
        /// 已选的所有操作时间类型的显示字符串
        /// </summary>
        public string DisplayOTypeInfos
        {
            get { return _displayOTypeInfos; }
            set
            {
                // Empty or whitespace input is ignored, so the display text is cleared only
                // through the field.
                if (string.IsNullOrWhiteSpace(value)) return;
                _displayOTypeInfos = value;
                NotifyChange();
            }
        }

        private string _clientIp;
        /// <summary>
        /// 用ip表示的输入法操作的终端。
        /// </summary>
        public string ClientIP
        {
            get { return _clientIp; }
            set
            {
                // Exactly three dots is stored as an empty string; any other text is kept as
                // given.
                if (value == "...")
                {
                    _clientIp = "";
                }
                else
                {
                    _clientIp = value;
                }
                NotifyChange();
            }
        }


        private string _beginTimeE;
        /// <summary>
        /// 查询事务日志的开始时间。
        /// </summary>
        public string BeginTimeE
        {
            get
            {
                return _beginTimeE;
            }
            set
            {
                DateTime dt;
                // Same parsing rule as BeginTimeO, applied to the event window.
                if (DateTime.TryParse(value, out dt)) _beginTimeE = dt.ToString("yyyy-MM-dd HH:mm:ss");
                NotifyChange();
            }
        }

        private string _endTimeE;
        /// <summary>
        /// 查询事务日志的结束时间。
        /// </summary>
        public string EndTimeE
        {
            get
            {
                return _endTimeE;
            }
            set
            {
                DateTime dt;
                if (DateTime.TryParse(value, out dt)) _endTimeE = dt.ToString("yyyy-MM-dd HH:mm:ss");
                NotifyChange();
            }
        }

        /// <summary>
        /// Root of the operator type tree, replaced on every CreateTypes call; CreateTypes writes
        /// the field directly, so no change is announced from here at that point.
        /// </summary>
        private LogTypeInfos _oRoot;
        /// <summary>
        /// 操作日志类型对象的根。
        /// </summary>
        public LogTypeInfos ORoot
        {
            get { return _oRoot; }
            set
            {
                _oRoot = value;
                NotifyChange();
            }
        }

        private LogTypeInfos _eRoot;
        /// <summary>
        /// 事务日志类型对象的根。
        /// </summary>
        public LogTypeInfos ERoot
        {
            get { return _eRoot; }
            set
            {
                _eRoot = value;
                NotifyChange();
            }
        }

        private EntityOperator _entityOperE;
        /// <summary>
        /// 事务日志实体操作器（选择查询实体的操作器）。
        /// </summary>
        public EntityOperator EntityOperE
        {
            get
            {
                // Event-side counterpart of EntityOperO; CreateQueryInfo relies on
                // _allEntitySelectE existing in the same way.
                if (_entityOperE == null)
                {
                    _allEntitySelectE = new ButtonControlData()
                    {
                        ControlName = "全部"
                    };

                    _entityOperE = new EntityOperator(_allEntitySelectE, _entityType);
                }
                return _entityOperE;
            }
            set
            {
                _entityOperE = value;
                NotifyChange();
            }
        }

        private string _selectedEvType;
        /// <summary>
        /// 已选的所有事件类型。
        /// </summary>
        public string SelectedEvType
        {
            get { return _selectedEvType; }
        }

        private string _displayETypeInfos;
        /// <summary>
        /// 已选的所有事件类型的显示字符串
        /// </summary>
        public string DisplayETypeInfos
        {
            get { return _displayETypeInfos; }
            set
            {
                if (string.IsNullOrWhiteSpace(value)) return;
                _displayETypeInfos = value;
                NotifyChange();
            }
        }

        public event EventHandler IsTypeChanged;
        private void ExIsTypeChanged()
        {
            // Raised with a null sender and null arguments.
            if (IsTypeChanged != null) IsTypeChanged(null, null);
        }

        #region 日志类型。

        private ICommand _checkLogType;
        /// <summary>
        /// 日志类型选择命令。
        /// </summary>
        public ICommand CheckLogType
        {
            get
            {
                if (_checkLogType == null)
                {
                    // The command parameter is expected to be the ComboBox that raised it.
                    _checkLogType = new BELLETO.ViewModel.Base.DelegateCommand(param => ExSelectedLogType(param));
                }
                return _checkLogType;
            }
        }

        private void ExSelectedLogType(object sender)
        {
            ComboBox combox = sender as ComboBox;
            // Anything other than a ComboBox is ignored; the ComboBox's DataContext is what
            // IsSelectedAll works on.
            if (combox == null) return;
            LogTypeInfos info = combox.DataContext as LogTypeInfos;

            IsSelectedAll(combox.DataContext);    
        }

        // 当选择事件类型中的一级分类全时调用
        private void IsSelectedAll(object sender)
        {
            // Acts on the node's check-all state. True selects the node's own key and name and
            // preloads the key and name lists with every child. False clears all four strings. A
            // null, partial state changes nothing but still notifies. Example: children keyed 3
            // and 7 named A and B give keys '3,7' and names 'A，B', while the selected type stays
            // the root key.
            LogTypeInfos info = sender as LogTypeInfos;
            if (info.IsCheckAll.HasValue)
            {
                if (info.IsOperator)
                {
                    if (info.IsCheckAll.Value)
                    {
                        _displayOTypeInfos = info.Value;
                        _selectedOpType = info.Key.ToString();
                        // All types chosen: each one is on the lists a type unchecked is taken off.
                        _isSelectedAllTypeOpKeys = string.Join(",", info.ObjectControlS.Cast<LogTypeInfos>().Select(t => t.Key));
                        _isSelectedAllTypeOpValues = string.Join("，", info.ObjectControlS.Cast<LogTypeInfos>().Select(t => t.Value));

                    }
                    else
                    {
                        _displayOTypeInfos = null;
                        _selectedOpType = null;
                        _isSelectedAllTypeOpKeys = null;
                        _isSelectedAllTypeOpValues = null;
                    }
                }
                else
                {
                    if (info.IsCheckAll.Value)
                    {
                        _displayETypeInfos = info.Value;
                        _selectedEvType = info.Key.ToString();
                        _isSelectedAllTypeEvKeys = string.Join(",", info.ObjectControlS.Cast<LogTypeInfos>().Select(t => t.Key));
                        _isSelectedAllTypeEvValues = string.Join("，", info.ObjectControlS.Cast<LogTypeInfos>().Select(t => t.Value));

                    }
                    else
                    {
                        _displayETypeInfos = null;
                        _selectedEvType = null;
                        _isSelectedAllTypeEvKeys = null;
                        _isSelectedAllTypeEvValues = null;
                    }
                }
            }
            NotifyChange();
        }

        // 创建查询查询存储类
        public MAQueryServerLogInfo CreateQueryInfo()
        {
            // Builds the query for the branch chosen by IsEventLog. It returns null after setting
            // an error string when the chosen entity has the wrong type, and QureyData treats null
            // as failure.
            MAQueryServerLogInfo queryInfo;

            #region 事件日志
            if (_isEventLog)
            {
                // 从二级二级分类列表中拿到已选的类型值

                string types0;
                // A selection that holds the root key (int.MaxValue as text), or nothing at all,
                // means all types and is sent as null. Example: '2147483647' gives null, while
                // '3,7' is kept.
                if (string.IsNullOrWhiteSpace(_selectedEvType) ||
                    _selectedEvType.Contains(int.MaxValue.ToString()))
                {
                    types0 = null;
                }
                else
                {
                    types0 = _selectedEvType;
                }
                string types = types0;

                // 更改为多事件查询！ 多事件用逗号隔开 
                string types1 = null;
                if (!string.IsNullOrWhiteSpace(types))
                {
                    // Splits the key list and rejoins each piece unchanged, so '3,7' stays '3,7';
                    // a list equal to '-1' is passed through as it is.
                    string[] types_m = types.Split(',');                    
                    string value = string.Empty;
                    List<string> ev_types = new List<string>(0);
                    if (types == "-1")
                        types1 = types;
                    else
                    {
                        foreach (var ss in types_m)
                        {
                            if (ss != "-1")
                            {                                
                                value = ss;
                            }
                            else
                              value = ss;
                            ev_types.Add(value);
                        }
                        types1 = string.Join(",", ev_types);
                    }
                }

                string objValue;
                // Compared by reference with the sentinel. Anything else is taken as an Entity,
                // and only an Encoder entity yields an object name.
                if (_entityOperE.CurrentObject != _allEntitySelectE)
                {
                    Entity entity = (Entity)_entityOperE.CurrentObject;
                    if (entity.EntityType != _entityType)
                    {
                        // SetErrorStr stores the text that ExQureyCmd later shows through
                        // GetErrorResourceStr when QureyData fails.
                        ErrorMsgCom.SetErrorStr("请选择摄像机通道！");
                        return null;
                    }

                    objValue = entity.EntityItem.ObjName;
                }
                else
                {
                    objValue = null;
                }

                // Event queries carry only entity, time window and types; user name, level and
                // client IP apply to operator queries alone.
                queryInfo = new MQueryServerEventLogInfo()
                {
                    obj = objValue,
                    beginTime = _beginTimeE,
                    endTime = _endTimeE,
                    types = types1
                };

            }
            #endregion
            #region 操作日志
            else
            {
                string types;
                // Same all-types rule as the event branch, applied to the operator selection.
                if (string.IsNullOrWhiteSpace(_selectedOpType) ||
                    _selectedOpType.Contains(int.MaxValue.ToString()))
                {
                    types = null;
                }
                else
                {
                    types = _selectedOpType;
                }

                string objValue;
                // Same entity rule as the event branch, using the operator picker and its
                // sentinel.
                if (_entityOperO.CurrentObject != _allEntitySelectO)
                {
                    Entity entity = (Entity)_entityOperO.CurrentObject;
                    if (entity.EntityType != _entityType)
                    {
                        ErrorMsgCom.SetErrorStr("请选择摄像机通道！");
                        return null;
                    }

                    objValue = entity.EntityItem.ObjName;

                }
                else
                {
                    objValue = null;
                }

                // opt1 carries the entity object name for operator queries, with null meaning all
                // entities.
                queryInfo = new MQueryServerOperatorLogInfo()
                {                    
                    opt1 = objValue,
                    userName = _userName,
                    level = _userLevel,
                    beginTime = _beginTimeO,
                    endTime = _endTimeO,
                    types = types,
                    client = _clientIp
                };


            }
            #endregion

            return queryInfo;
        }

        // 重置日志条件
        public void ResetData()
        {

            DateTime dt;

            // Resets only the active branch. Its window goes back to the last ten days and its
            // entity to the sentinel, and the operator branch also clears user name and client IP.
            // Selected types are not touched here; ServerLogOperator rebuilds them with
            // CreateTypes before calling this.
            if (_isEventLog)
            {
                dt = DateTime.Now;
                dt = dt.AddDays(-10);
                BeginTimeE = dt.ToString("yyyy-MM-dd HH:mm:ss");

                dt = DateTime.Now;
                EndTimeE = dt.ToString("yyyy-MM-dd HH:mm:ss");

                EntityOperE.CurrentObject = _allEntitySelectE;
            }
            else
            {
                dt = DateTime.Now;
                dt = dt.AddDays(-10);
                BeginTimeO = dt.ToString("yyyy-MM-dd HH:mm:ss");

                dt = DateTime.Now;
                EndTimeO = dt.ToString("yyyy-MM-dd HH:mm:ss");


                UserName = "";

                EntityOperO.CurrentObject = _allEntitySelectO;
                ClientIP = string.Empty;

            }


            NotifyChange();
        }

        // 检查查询日志信息
        public bool TestData()
        {
            // Validates only the active branch. Equal start and end times pass the order check.
            // The span check uses TotalDays, so exactly 30 days passes and 30 days plus one second
            // fails.
            if (_isEventLog)
            {
                if (DateTime.Parse(_beginTimeE) > DateTime.Parse(_endTimeE))
                {
                    MessageBox.Show("开始时间必须小于结束时间 ！");
                    return false;
                }

                if ((DateTime.Parse(_endTimeE) - DateTime.Parse(_beginTimeE)).TotalDays > 30)
                {
                    MessageBox.Show("开始时间与结束时间间隔需小于30天 ！");
                    return false;
                }

            }
            else
            {
                if (DateTime.Parse(BeginTimeO) > DateTime.Parse(EndTimeO))
                {
                    MessageBox.Show("开始时间必须小于结束时间 ！");
                    return false;
                }
                if ((DateTime.Parse(_endTimeO) - DateTime.Parse(_beginTimeO)).TotalDays > 30)
                {
                    MessageBox.Show("开始时间与结束时间间隔需小于30天 ！");
                    return false;
                }
                // Only operator queries check the level, and zero is accepted.
                if (UserLevel < 0)
                {
                    MessageBox.Show("最高日志等级必须大于0 ！");
                    return false;
                }
            }

            return true;
        }

        // 创建日志类型
        public void CreateTypes(MIServerLogAssist assist)
        {
            // 最大范围的查询(查全部信息)
            _oRoot = new LogTypeInfos(int.MaxValue, "全部类型", true)
            {
                ParentObject = this
            };

            // Operator types come from GetOperationTypes(false) and event types from
            // GetOperationTypes(true). Each dictionary entry becomes one child under the matching
            // root, subscribed to the matching checked-changed handler.
            Dictionary<int, string> dic = assist.GetOperationTypes(false);
            foreach (KeyValuePair<int, string> item in dic)
            {
                LogTypeInfos infos = new LogTypeInfos(item.Key, item.Value, true)
                {
                    ParentObject = _oRoot,
                };
                infos.IsCheckedChanged += logOInfos_IsCheckedChanged;
                _oRoot.ObjectControlS.Add(infos);
            }
            // 默认全选
            _oRoot.IsCheckAll = true;
            // The starting selection is the root alone: display text '全部类型' and key int.MaxValue
            // as text, which CreateQueryInfo reads as no filter.
            _displayOTypeInfos = _oRoot.Value;
            _selectedOpType = _oRoot.Key.ToString();


            //事务日志类型初始化
            _eRoot = new LogTypeInfos(int.MaxValue, "全部类型", false)
            {
                ParentObject = this
            };
            // Event types get the same layout under a second root.
            Dictionary<int, string> dic2 = assist.GetOperationTypes(true);
            foreach (KeyValuePair<int, string> item in dic2)
            {
                LogTypeInfos infos = new LogTypeInfos(item.Key, item.Value, false)
                {
                    ParentObject = _eRoot,
                };
                infos.IsCheckedChanged += logEInfos_IsCheckedChanged;
                _eRoot.ObjectControlS.Add(infos);
            }
            _eRoot.IsCheckAll = true;
            _displayETypeInfos = _eRoot.Value;
            _selectedEvType = _eRoot.Key.ToString();

        }

        #region CheckedChanged

        private void logEInfos_IsCheckedChanged(object sender, EventArgs e)
        {

            // While the root still reads fully checked, IsSelectedAll refills the lists from every
            // child. Otherwise a newly checked child is appended to both lists, and an unchecked
            // one is cut out by ExLogTypeString. Example: names 'A' and keys '3', then checking B
            // with key 7, give 'A，B' and '3,7'.
            if (_eRoot.IsCheckAll.HasValue && _eRoot.IsCheckAll.Value)
            {
                IsSelectedAll(_eRoot);
            }
            else
            {
                LogTypeInfos dl = sender as LogTypeInfos;
                // The sender is the child whose check changed; CreateTypes subscribes each child.
                if (dl.IsChecked)
                {
                    if (string.IsNullOrWhiteSpace(_isSelectedAllTypeEvValues))
                    {
                        _isSelectedAllTypeEvValues = string.Format("{0}", dl.Value);
                    }
                    else
                        _isSelectedAllTypeEvValues = string.Format("{0}，{1}", _isSelectedAllTypeEvValues, dl.Value);
                    _displayETypeInfos = _isSelectedAllTypeEvValues;

                    if (string.IsNullOrWhiteSpace(_isSelectedAllTypeEvKeys))
                    {
                        _isSelectedAllTypeEvKeys = string.Format("{0}", dl.Key);
                    }
                    else
                        _isSelectedAllTypeEvKeys = string.Format("{0},{1}", _isSelectedAllTypeEvKeys, dl.Key);
                    _selectedEvType = _isSelectedAllTypeEvKeys;

                }
                else
                {
                    ExLogTypeString(dl);
                }
                NotifyChange();
            }

        }

        private void logOInfos_IsCheckedChanged(object sender, EventArgs e)
        {
            // Operator counterpart of logEInfos_IsCheckedChanged, working on _oRoot and the Op
            // strings.
            if (_oRoot.IsCheckAll.HasValue && _oRoot.IsCheckAll.Value)
            {
                IsSelectedAll(_oRoot);
            }
            else
            {
                LogTypeInfos dl = sender as LogTypeInfos;
                if (dl.IsChecked)
                {
                    if (string.IsNullOrWhiteSpace(_isSelectedAllTypeOpValues))
                    {
                        _isSelectedAllTypeOpValues = string.Format("{0}", dl.Value);
                    }
                    else
                        _isSelectedAllTypeOpValues = string.Format("{0}，{1}", _isSelectedAllTypeOpValues, dl.Value);
                    _displayOTypeInfos = _isSelectedAllTypeOpValues;

                    if (string.IsNullOrWhiteSpace(_isSelectedAllTypeOpKeys))
                    {
                        _isSelectedAllTypeOpKeys = string.Format("{0}", dl.Key);
                    }
                    else
                        _isSelectedAllTypeOpKeys = string.Format("{0},{1}", _isSelectedAllTypeOpKeys, dl.Key);
                    _selectedOpType = _isSelectedAllTypeOpKeys;

                }
                else
                {
                    ExLogTypeString(dl);
                }
                NotifyChange();
            }
        }


        // 当事件发生变化时（从选中变为未选中，从未选中变为选中）
        public void OnCloseDropDown(object sender)
        {
            ComboBox comBo = sender as ComboBox;
            if (comBo == null) return;
            LogTypeInfos info = comBo.DataContext as LogTypeInfos;

            if (info == null) return;
            // Only an explicit false state counts as nothing selected. The node is then set back
            // to check-all, and the selection reverts to its key and name. A null, partial state
            // keeps the current selection.
            if (info.IsCheckAll.HasValue && !info.IsCheckAll.Value)
            {
                info.IsCheckAll = true;

                if (info.IsOperator)
                {
                    _displayOTypeInfos = info.Value;
                    _selectedOpType = info.Key.ToString();
                }
                else
                {
                    _displayETypeInfos = info.Value;
                    _selectedEvType = info.Key.ToString();
                }
            }
            NotifyChange();
        }

        // 在已选与未选描述中进行字符修改
        private void ExLogTypeString(LogTypeInfos infos)
        {
            // Cuts one child out of a name list and a key list. The branch follows IsOperatorLog
            // rather than the child's own flag.
            int i;
            string p;
            int j;
            if (_isOperatorLog)
            {
                // Lists cleared by unchecking the root are first rebuilt from the children still
                // checked plus the one being removed, so the removal below finds it.
                if (_isSelectedAllTypeOpValues == null || _isSelectedAllTypeOpKeys == null)
                {
                    var checkedInfos = _oRoot.ObjectControlS.OfType<LogTypeInfos>().Where(x => x.IsChecked || x == infos).ToList();
                    _isSelectedAllTypeOpValues = string.Join("，", checkedInfos.Select(x => x.Value));
                    _isSelectedAllTypeOpKeys = string.Join(",", checkedInfos.Select(x => x.Key));
                }
                // Names are found by plain substring search, and each is removed with one
                // adjoining full-width comma. A lone entry leaves an empty string, the last entry
                // takes the comma before it, and any other takes the comma after it. Example: in
                // 'A，B，C', removing C gives Remove(3,2) and 'A，B', while removing A gives
                // Remove(0,2) and 'B，C'.
                i = _isSelectedAllTypeOpValues.IndexOf(infos.Value);
                if (i != -1)
                {
                    // 如果仅剩一个时
                    if (infos.Value.Length == _isSelectedAllTypeOpValues.Length)
                    {
                        _isSelectedAllTypeOpValues = _isSelectedAllTypeOpValues.Remove(i, infos.Value.Length);
                    }
                    else if (i + infos.Value.Length >= _isSelectedAllTypeOpValues.Length)
                    {
                        _isSelectedAllTypeOpValues = _isSelectedAllTypeOpValues.Remove(i - 1, infos.Value.Length + 1);
                    }
                    else
                        _isSelectedAllTypeOpValues = _isSelectedAllTypeOpValues.Remove(i, infos.Value.Length + 1);
                }
                // The operator display text follows the name list even when no name matched.
                _displayOTypeInfos = _isSelectedAllTypeOpValues;

                p = infos.Key.ToString();
                // Padding both sides with commas matches whole keys only, so key 1 is not found
                // inside '12'. The index in the padded string equals the key's start in the
                // unpadded one. Example: keys '3,12,7' and p '12' give j 2, Remove(2,3) and '3,7';
                // p '7' gives j 5, and since 5+1 >= 6 it is Remove(4,2) and '3,12'.
                j = ("," + _isSelectedAllTypeOpKeys + ",").IndexOf("," + p + ",");
                if (j != -1)
                {
                    if (p.Length == _isSelectedAllTypeOpKeys.Length)
                    {
                        _isSelectedAllTypeOpKeys = _isSelectedAllTypeOpKeys.Remove(j, p.Length);
                    }
                    else if (j + p.Length >= _isSelectedAllTypeOpKeys.Length)
                    {
                        _isSelectedAllTypeOpKeys = _isSelectedAllTypeOpKeys.Remove(j - 1, p.Length + 1);
                    }
                    else
                        _isSelectedAllTypeOpKeys = _isSelectedAllTypeOpKeys.Remove(j, p.Length + 1);
                    _selectedOpType = _isSelectedAllTypeOpKeys;
                }
            }
            else
            {
                if (_isSelectedAllTypeEvValues == null || _isSelectedAllTypeEvKeys == null)
                {
                    var checkedInfos = _eRoot.ObjectControlS.OfType<LogTypeInfos>().Where(x => x.IsChecked || x == infos).ToList();
                    _isSelectedAllTypeEvValues = string.Join("，", checkedInfos.Select(x => x.Value));
                    _isSelectedAllTypeEvKeys = string.Join(",", checkedInfos.Select(x => x.Key));
                }
                // Same removal on the event lists, except that here the display text is updated
                // only when the name was found.
                i = _isSelectedAllTypeEvValues.IndexOf(infos.Value);
                if (i != -1)
                {
                    // 如果仅剩一个 
                    if (infos.Value.Length == _isSelectedAllTypeEvValues.Length)
                    {
                        _isSelectedAllTypeEvValues = _isSelectedAllTypeEvValues.Remove(i, infos.Value.Length);
                    }
                    else if (i + infos.Value.Length >= _isSelectedAllTypeEvValues.Length)
                    {
                        _isSelectedAllTypeEvValues = _isSelectedAllTypeEvValues.Remove(i - 1, infos.Value.Length + 1);
                    }
                    else
                        _isSelectedAllTypeEvValues = _isSelectedAllTypeEvValues.Remove(i, infos.Value.Length + 1);
                    _displayETypeInfos = _isSelectedAllTypeEvValues;
                }
                p = infos.Key.ToString();
                j = ("," + _isSelectedAllTypeEvKeys + ",").IndexOf("," + p + ",");
                if (j != -1)
                {
                    if (p.Length == _isSelectedAllTypeEvKeys.Length)
                    {
                        _isSelectedAllTypeEvKeys = _isSelectedAllTypeEvKeys.Remove(j, p.Length);
                    }
                    else if (j + p.Length >= _isSelectedAllTypeEvKeys.Length)
                    {
                        _isSelectedAllTypeEvKeys = _isSelectedAllTypeEvKeys.Remove(j - 1, p.Length + 1);
                    }
                    else
                        _isSelectedAllTypeEvKeys = _isSelectedAllTypeEvKeys.Remove(j, p.Length + 1);
                    _selectedEvType = _isSelectedAllTypeEvKeys;
                }
            }
        }
        #endregion

        #endregion
    }
}
