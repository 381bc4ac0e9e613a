/*
 * Drives a frame-tag search view. The bound query properties write straight into _queryTagData.
 * The query command deep-copies those criteria, blanks any time range whose checkbox is off,
 * checks the ranges, and passes the copy to the frame-tag assist, which fills its FrameTagList.
 * OnQueryCmd splits that list into 20-row pages in _frameTagDic, keyed from 1. QueryFrameTag then
 * rebuilds ObjectControlS for _currentPage and updates the paging buttons, and paging, goto,
 * export and post-delete refresh all read from that dictionary. A second constructor makes a
 * timeline variant that skips InitData and loads every result, unpaged, on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using BELLETO.Model.VideoShare;
using BELLETO.ViewModel.Base;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;
using System.Threading;
using System.Windows.Threading;

namespace BELLETO.ViewModel.Main
{
    public class FrameTagOperator : ConfigControl
    {
        /// <summary>
        /// Rows per page; OnQueryCmd derives the page count from it by ceiling division.
        /// </summary>
        private const int _pageSize = 20;
        /// <summary>
        /// Shared assist; each QueryFrameTag call on it replaces FrameTagList, which callers read
        /// right after the call.
        /// </summary>
        private readonly MIFrameTagAssist _frameTagA = GlobalSDKData.FrameTagA;
        /// <summary>
        /// Live criteria that the bound properties write into; the timeline constructor swaps in
        /// the caller's object instead.
        /// </summary>
        private readonly MQueryFrameTagInfo _queryTagData = new MQueryFrameTagInfo();
        /// <summary>
        /// Criteria copy behind the current result set; set only when a query returned rows, and
        /// rerun by DelRefresh after deletions.
        /// </summary>
        private MQueryFrameTagInfo _queryTagDataTemp;

        /// <summary>
        /// The "全部" tag-name option; checking it removes the tag-name filter.
        /// </summary>
        private CheckBoxControlData _allTagNameCheck; 
        /// <summary>
        /// Placeholder "all encoders" entry, created lazily in EncoderOper; ExQureyCmd detects it
        /// by reference, not by value.
        /// </summary>
        private ButtonControlData _allEntitySelect; 
        /// <summary>
        /// Page number (1-based) to the rows on that page, filled only by OnQueryCmd.
        /// </summary>
        private readonly Dictionary<int, List<MFrameTag>> _frameTagDic = new Dictionary<int, List<MFrameTag>>();

        /// <summary>
        /// Paging buttons, enabled or disabled by InitUIData from _currentPage and _totalPage;
        /// _lastPageBT steps back one page.
        /// </summary>
        private ButtonControlData _firstPageBT;
        private ButtonControlData _lastPageBT; 
        private ButtonControlData _nextPageBT; 
        private ButtonControlData _endPageBT; 
        /// <summary>
        /// True only for the timeline constructor; it stops DelChildControl from rerunning the
        /// paged query.
        /// </summary>
        private readonly bool _isTimeLine;

        /// <summary>
        /// Main constructor: the toolbar command opens the query window, and every published
        /// AddFrameTagEvent opens an add dialog.
        /// </summary>
        public FrameTagOperator()
        {
            _controlCommand = new DelegateCommand((p) => ExQueryFrameTagWin());
            IsCheckDelete = true;

            GlobalManager.EventAggreator.GetEvent<AddFrameTagEvent>().Subscribe(OnAddFrameTagEvent);
            InitData();
        }

        /// <summary>
        /// Timeline constructor: uses the caller's criteria as-is and runs no InitData,
        /// subscription or toolbar command setup.
        /// </summary>
        public FrameTagOperator(MQueryFrameTagInfo queryTagData)
        {
            _queryTagData = queryTagData;
            _isTimeLine = true;
        }

        /// <summary>
        /// Builds the filter option lists, the default three-day time windows and the paging
        /// toolbar.
        /// </summary>
        protected sealed override void InitData()
        {
            //标记名称
            _tagNameCol = new ControlDataCollection();
            // Exactly one tag-name box is meant to be checked, and the "全部" box starts checked,
            // meaning no tag-name filter.
            _allTagNameCheck = new CheckBoxControlData { ControlName = "全部" };
            _allTagNameCheck.IsCheckedChanged += DataIsCheckedChanged;
            _allTagNameCheck.IsChecked = true;
            _tagNameCol.Add(_allTagNameCheck); 

            int allCount;
            // Names come from the assist; if the call fails or returns zero, only the "全部" option
            // is offered.
            if (_frameTagA.GetTagNames(out allCount) && allCount > 0)
            {
                foreach (string tagName in _frameTagA.TagNameList)
                {
                    var tagCtl = new CheckBoxControlData { ControlName = tagName };
                    tagCtl.IsCheckedChanged += DataIsCheckedChanged;
                    _tagNameCol.Add(tagCtl);
                }
            }

            //标记类别
            _tagTypeList = new List<string> { "全部", "自动", "手动" };
            // Index 0 maps to tagType -1 ("全部"); index 1 maps to 0 (自动) and index 2 to 1 (手动),
            // matching the export's Type mapping.
            TagTypeIndex = 0;

            //标记级别
            _levelList = new List<string> { "全部" };
            // Adds levels 1 to 5 after "全部", so the list index equals the stored level and 0
            // selects "全部".
            for (int i = 1; i < 6; i++)
                _levelList.Add(i.ToString());
            Level = 0;

            //创建时间
            DateTime dt = DateTime.Now;
            // Default window is now minus three days up to now, applied to all three ranges; each
            // setter reparses and stores the value with milliseconds.
            dt = dt.AddDays(-3);
            String beginDt = dt.ToString("yyyy-MM-dd HH:mm:ss");
            BeginModifyTime = BeginTagTime = BeginCreateTime = beginDt;
            dt = DateTime.Now;
            String EndDt = dt.ToString("yyyy-MM-dd HH:mm:ss");
            EndModifyTime = EndTagTime = EndCreateTime = EndDt;

            //工具按钮
            _toolCol = new ControlDataCollection();
            _firstPageBT = new ButtonControlData
            {
                ControlImageKey = "ToolFirstPageSource",
                ControlToolTip = "首页",
                IsEnabled = false,
                ControlCommand = new DelegateCommand((param) => ExFirstPageCmd())
            };
            _toolCol.Add(_firstPageBT);
            _lastPageBT = new ButtonControlData
            {
                ControlImageKey = "ToolLastPageSource",
                ControlToolTip = "上一页",
                IsEnabled = false,
                ControlCommand = new DelegateCommand((param) => ExLastPageCmd())
            };
            _toolCol.Add(_lastPageBT);
            _nextPageBT = new ButtonControlData
            {
                ControlImageKey = "ToolNextPageSource",
                ControlToolTip = "下一页",
                IsEnabled = false,
                ControlCommand = new DelegateCommand((param) => ExNextPageCmd())
            };
            _toolCol.Add(_nextPageBT);
            _endPageBT = new ButtonControlData
            {
                ControlImageKey = "ToolEndPageSource",
                ControlToolTip = "尾页",
                IsEnabled = false,
                ControlCommand = new DelegateCommand((param) => ExEndPageCmd())
            };
            _toolCol.Add(_endPageBT);

            ManageIsCheckAll();
        }

        #region 查询

        #region 标记名称

        private ControlDataCollection _tagNameCol;
        public ControlDataCollection TagNameCol { get { return _tagNameCol; } }

        /// <summary>
        /// Only written to the field by ExResetCmd, which resets it to 0 without notifying.
        /// </summary>
        private int _tagNameIndex; 
        public int TagNameIndex 
        {
            get
            {
                return _tagNameIndex;
            }
            set
            {
                _tagNameIndex = value;
                NotifyChange();
            }
        }
        #endregion

        #region 所属摄像机

        /// <summary>
        /// _encoderOper and _allEntitySelect are created on first get, so ExResetCmd and ExQureyCmd
        /// assume this getter has already been read.
        /// </summary>
        private EntityOperator _encoderOper;
        public EntityOperator EncoderOper
        {
            get
            {
                if (_encoderOper == null)
                {
                    _allEntitySelect = new ButtonControlData { ControlName = "全部" };
                    _encoderOper = new EntityOperator(_allEntitySelect, EntityTypes.Encoder);
                }

                return _encoderOper;
            }
            set
            {
                _encoderOper = value;
            }
        }
        #endregion

        #region 标记类型

        private List<string> _tagTypeList;
        public List<string> TagTypeList
        {
            get { return _tagTypeList; }
        }

        /// <summary>
        /// Shifts by one between the list index and the stored tagType, e.g. index 2 ↔ tagType 1.
        /// </summary>
        public int TagTypeIndex
        {
            get { return _queryTagData.tagType + 1; }
            set
            {
                _queryTagData.tagType = value - 1;
                NotifyChange();
            }
        }
        #endregion

        #region 标记级别

        private List<string> _levelList; 
        public List<string> LevelList
        {
            get { return _levelList; }
        }

        public int Level
        {
            get { return _queryTagData.level; }
            set
            {
                _queryTagData.level = value;
                NotifyChange();
            }
        }

        #endregion

        #region 创建用户
        
        public string CreateUser
        {
            get
            {
                return _queryTagData.createUser;
            }
            set
            {
                _queryTagData.createUser = value;
                NotifyChange();
            }
        }

        #endregion

        #region 创建时间

        /// <summary>
        /// When false, ExQureyCmd nulls the create-time range in its query copy, so the range is
        /// ignored.
        /// </summary>
        private bool _isCreateTime; 
        public bool IsCreateTime 
        {
            get { return _isCreateTime; }
            set
            {
                _isCreateTime = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// The getter shows seconds precision; an empty or unparseable stored value shows the
        /// current time instead of blank.
        /// </summary>
        public string BeginCreateTime
        {
            get
            {
                DateTime dt;
                return DateTime.TryParse(_queryTagData.beginCreateTime, out dt) ? dt.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set
            {
                DateTime dt;
                // Unparseable input is dropped, but NotifyChange still fires, so the view falls
                // back to the stored value.
                if (DateTime.TryParse(value, out dt))
                    _queryTagData.beginCreateTime = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");

                NotifyChange();
            }
        }

        public string EndCreateTime
        {
            get
            {
                DateTime dt;
                return DateTime.TryParse(_queryTagData.endCreateTime, out dt) ? dt.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set
            {
                DateTime dt;
                if (DateTime.TryParse(value, out dt))
                    _queryTagData.endCreateTime = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");

                NotifyChange();
            }
        }
        #endregion

        #region 视频时间

        private bool _isTagTime;
        public bool IsTagTime
        {
            get { return _isTagTime; }
            set
            {
                _isTagTime = value;
                NotifyChange();
            }
        }

        public string BeginTagTime
        {
            get
            {
                DateTime dt;
                return DateTime.TryParse(_queryTagData.beginTagTime, out dt) ? dt.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set
            {
                DateTime dt;
                if (DateTime.TryParse(value, out dt))
                    _queryTagData.beginTagTime = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");

                NotifyChange();
            }
        }

        public string EndTagTime
        {
            get
            {
                DateTime dt;
                return DateTime.TryParse(_queryTagData.endTagTime, out dt)
                    ? dt.ToString("yyyy-MM-dd HH:mm:ss")
                    : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set
            {
                // Null or empty input is skipped before parsing; TryParse would reject it anyway,
                // so the other setters behave the same.
                if (!String.IsNullOrEmpty(value))
                {
                    DateTime dt;
                    if (DateTime.TryParse(value, out dt))
                        _queryTagData.endTagTime = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
                }

                NotifyChange();
            }
        }
        #endregion

        #region 修改时间

        private bool _isModifyTime; 
        public bool IsModifyTime 
        {
            get { return _isModifyTime; }
            set
            {
                _isModifyTime = value;
                NotifyChange();
            }
        }

        public string BeginModifyTime
        {
            get
            {
                DateTime dt;
                return DateTime.TryParse(_queryTagData.beginModifyTime, out dt) ? dt.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set
            {
                DateTime dt;
                if (DateTime.TryParse(value, out dt))
                    _queryTagData.beginModifyTime = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");

                NotifyChange();
            }
        }

        public string EndModifyTime
        {
            get
            {
                DateTime dt;
                return DateTime.TryParse(_queryTagData.endModifyTime, out dt) ? dt.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set
            {
                DateTime dt;
                if (DateTime.TryParse(value, out dt))
                    _queryTagData.endModifyTime = dt.ToString("yyyy-MM-dd HH:mm:ss.fff");

                NotifyChange();
            }
        }
        #endregion

        #region 标记描述

        public string Description
        {
            get { return _queryTagData.description; }
            set
            {
                _queryTagData.description = value;
                NotifyChange();
            }
        }
        #endregion
        #endregion

        #region 结果列表区

        #region 分页相关
        
        //总页数
        private int _totalPage;
        /// <summary>
        /// Paging code writes _totalPage and _currentPage directly, without these setters, and
        /// raises a change notice afterwards.
        /// </summary>
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                _totalPage = value;
                NotifyChange();
            }
        }

        //当前页
        private int _currentPage;
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                NotifyChange();
            }
        }

        //分页工具栏
        private ControlDataCollection _toolCol;
        public ControlDataCollection ToolCol { get { return _toolCol; } }

        private int _gotoPage;
        /// <summary>
        /// Target page for ExGotoCmd, which ignores values outside 1..TotalPage.
        /// </summary>
        public int GotoPage
        {
            get { return _gotoPage; }
            set
            {
                _gotoPage = value;
                NotifyChange();
            }
        }
        #endregion

        #region 列表内容搜索

        private bool _isHaveResult;
        /// <summary>
        /// True only when results span more than one page; set by InitUIData.
        /// </summary>
        public bool IsHaveResult
        {
            get { return _isHaveResult; }
            set
            {
                _isHaveResult = value;
                NotifyChange();
            }
        }
        #endregion

        #endregion

        #region 命令

        #region 重置命令
        /// <summary>
        /// 重置
        /// </summary>
        public ICommand _resetCmd;
        public ICommand ResetCmd
        {
            get
            {
                return _resetCmd ?? (_resetCmd = new DelegateCommand((param) => ExResetCmd()));
            }
        }

        /// <summary>
        /// Restores every filter to its default: tag names reloaded with "全部" checked, first
        /// encoder entry, type and level "全部", time checkboxes off, a three-day window, and no user
        /// or description. Results on screen are kept.
        /// </summary>
        private void ExResetCmd()
        {
            //标记名称
            _tagNameCol.Clear();
            _allTagNameCheck = new CheckBoxControlData { ControlName = "全部" };
            _allTagNameCheck.IsCheckedChanged += DataIsCheckedChanged;
            _allTagNameCheck.IsChecked = true;
            _tagNameCol.Add(_allTagNameCheck);

            int allCount;
            if (_frameTagA.GetTagNames(out allCount) && allCount > 0)
            {
                foreach (string tagName in _frameTagA.TagNameList)
                {
                    var tagCtl = new CheckBoxControlData { ControlName = tagName };
                    tagCtl.IsCheckedChanged += DataIsCheckedChanged;
                    _tagNameCol.Add(tagCtl);
                }
            }
            // Written to the fields directly, so these resets raise no change notice of their own.
            _tagNameIndex = 0;

            //所属摄像机
            _encoderOper.CurrentObject = _encoderOper.ObjectControlS[0];

            //标记类型
            TagTypeIndex = 0;

            //标记级别
            Level = 0;
            
            //创建时间
            _isCreateTime = false;
            //修改时间
            _isModifyTime = false;
            //视频时间
            _isTagTime = false;
            //时间处理
            DateTime dt = DateTime.Now;
            dt = dt.AddDays(-3);
            String beginDt = dt.ToString("yyyy-MM-dd HH:mm:ss");
            BeginModifyTime = BeginTagTime = BeginCreateTime = beginDt;
            dt = DateTime.Now;
            String EndDt = dt.ToString("yyyy-MM-dd HH:mm:ss");
            EndModifyTime = EndTagTime = EndCreateTime = EndDt;

            //创建用户
            CreateUser = null;

            //标记描述
            Description = null;
        }
        #endregion

        #region 查询命令
        /// <summary>
        /// 查询
        /// </summary>
        public ICommand _qureyCmd;
        public ICommand QureyCmd
        {
            get
            {
                return _qureyCmd ?? (_qureyCmd = new DelegateCommand((param) => ExQureyCmd()));
            }
        }

        /// <summary>
        /// Applies the encoder choice, clears old results, validates enabled time ranges on a copy
        /// of the criteria, then queries and shows page 1.
        /// </summary>
        private void ExQureyCmd()
        {
            //所属摄像机
            if (!ReferenceEquals(_encoderOper.CurrentObject, _allEntitySelect))
            {
                var curEncoder = (Entity)_encoderOper.CurrentObject;
                if (curEncoder.EntityType != EntityTypes.Encoder)
                {
                    MessageBox.Show("请选择摄像机通道！");
                    return;
                }

                // Filters on the single selected channel's name; null means all channels.
                _queryTagData.channelNames = curEncoder.EntityItem.ObjName;
            }
            else //摄像机_全部
            {
                _queryTagData.channelNames = null;
            }

            // Results are cleared before validation, so a rejected time range leaves the list
            // empty.
            CleanUIData();
            // Works on a deep copy, so nulling unused ranges leaves the bound criteria and the
            // on-screen times untouched.
            var tagData = CloneCom.DeepCopy(_queryTagData);

            //时间是否操作处理
            if (!_isCreateTime)
            {
                tagData.beginCreateTime = null;
                tagData.endCreateTime = null;
            }
            else
            {
                // These getters always return a parseable string, so Parse does not fail here;
                // equal begin and end times are accepted.
                DateTime beginTime = DateTime.Parse(BeginCreateTime);
                DateTime endTime = DateTime.Parse(EndCreateTime);
                if (beginTime.CompareTo(endTime) > 0)
                {
                    MessageBox.Show("【创建】开始时间必须小于结束时间！");
                    return;
                }
            }

            if (!_isTagTime)
            {
                tagData.beginTagTime = null;
                tagData.endTagTime = null;
            }
            else
            {
                DateTime beginTime = DateTime.Parse(BeginTagTime);
                DateTime endTime = DateTime.Parse(EndTagTime);
                if (beginTime.CompareTo(endTime) > 0)
                {
                    MessageBox.Show("【视频】开始时间必须小于结束时间！");
                    return;
                }
            }

            if (!_isModifyTime)
            {
                tagData.beginModifyTime = null;
                tagData.endModifyTime = null;
            }
            else
            {
                DateTime beginTime = DateTime.Parse(BeginModifyTime);
                DateTime endTime = DateTime.Parse(EndModifyTime);
                if (beginTime.CompareTo(endTime) > 0)
                {
                    MessageBox.Show("【修改】开始时间必须小于结束时间！");
                    return;
                }
            }

            // On rows, OnQueryCmd sets page 1 and QueryFrameTag shows it; with no rows the
            // dictionary stays empty and _currentPage stays 0 from CleanUIData.
            OnQueryCmd(tagData);
            QueryFrameTag();
            NotifyChange();
            
        }
        #endregion

        #region 清空命令
        /// <summary>
        /// 清空
        /// </summary>
        private ICommand _cleanCmd;
        public ICommand ClearCmd
        {
            get
            {
                return _cleanCmd ?? (_cleanCmd = new DelegateCommand((param) => ExClearCmd()));
            }
        }

        /// <summary>
        /// Clears results and paging state only; query criteria are kept.
        /// </summary>
        private void ExClearCmd()
        {
            CleanUIData();
            NotifyChange();
        }
        #endregion

        #region 导出命令
        /// <summary>
        /// 导出
        /// </summary>
        private ICommand _exportCmd;
        public ICommand ExportCmd
        {
            get
            {
                return _exportCmd ?? (_exportCmd = new DelegateCommand((param) => ExExportCmd()));
            }
        }

        /// <summary>
        /// Exports only the rows of the current page.
        /// </summary>
        private void ExExportCmd()
        {
            List<MFrameTag> frameTagList;
            _frameTagDic.TryGetValue(_currentPage, out frameTagList);
            // Does nothing when there is no current page or it is empty.
            if (frameTagList == null || frameTagList.Count <= 0) return;

            // The file name joins the first and last rows' CreateTime, with ':' and '-' turned
            // into '_', e.g. "10:15:00" becomes "10_15_00".
            var endFrameTag = frameTagList.Count - 1;
            var dialog = new SaveFileDialog
            {
                FileName = "帧标记日志" + frameTagList[0].CreateTime.Replace(":", "_").Replace("-", "_") 
                    + "至" + frameTagList[endFrameTag].CreateTime.Replace(":", "_").Replace("-", "_"),
                Filter = "日志文件(.xls)|*.xls"
            };
            // ShowDialog returns bool?, so comparing to true skips both cancel and null.
            if (dialog.ShowDialog() == true)
            {
                var filename = dialog.FileName;
                SaveExcel(filename, frameTagList);
            }
        }
        #endregion

        #region 转到命令
        /// <summary>
        /// 转到
        /// </summary>
        private ICommand _gotoCmd;
        public ICommand GotoCmd
        {
            get
            {
                return _gotoCmd ?? (_gotoCmd = new DelegateCommand((param) => ExGotoCmd()));
            }
        }

        /// <summary>
        /// Pages are already cached, so moving to another page needs no new query.
        /// </summary>
        private void ExGotoCmd()
        {
            if (_gotoPage < 1 || _gotoPage > _totalPage) return;
            _currentPage = _gotoPage;
            QueryFrameTag();
        }
        #endregion

        #endregion

        #region 通用的父类方法 重写
        /// <summary>
        /// Deletes each selected row through its own FrameTag.OnDelCommand, then reruns the last
        /// query, except in timeline mode.
        /// </summary>
        public override void DelChildControl(ControlData controlData)
        {
            var  resultList = GetSelectList(controlData);
            if (resultList != null && resultList.Count > 0)
            {
                // Each selected item is cast to FrameTag by the foreach.
                foreach (FrameTag resultData in resultList)
                {
                    resultData.OnDelCommand();
                }

                if (!_isTimeLine) DelRefresh();
            }
        }

        /// <summary>
        /// Reruns the saved criteria, which resets to page 1, then returns to the previous page if
        /// it still exists. Example: 41 rows give 3 pages; deleting the single row on page 3 leaves
        /// 40 rows and 2 pages, so page 1 is shown.
        /// </summary>
        private void DelRefresh()
        {
            int currentPageTemp = _currentPage;

            OnQueryCmd(_queryTagDataTemp);
            if (currentPageTemp <= _totalPage)
            {
                _currentPage = currentPageTemp;
                QueryFrameTag();
            }
            else
            {
                QueryFrameTag();
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// Requests a non-modal "FrameTagQueryCtl" window bound to this operator.
        /// </summary>
        private void ExQueryFrameTagWin()
        {
            var winData = new WindowData
            {
                WinName = "帧标记查询",
                RefStr = "FrameTagQueryCtl",
                DataContext = this,
                IsDialog = false 
            };

            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winData);
        }

        /// <summary>
        /// Wraps the published tag in a FrameTag in Add mode, parented to this operator, and opens
        /// it in the add window.
        /// </summary>
        private void OnAddFrameTagEvent(MFrameTag frameTag)
        {
            var frameTagCtl = new FrameTag(frameTag, _frameTagA) { ConfigType = ConfigStatusTypes.Add, ParentObject = this };
            var winData = new WindowData
            {
                WinName = "添加帧标记",
                IconSource = ResourceCom.GetImageSource("WinConfigIcoSource"),
                DataContext = frameTagCtl,
                RefStr = "AddFrameTagCtl"
            };

            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winData);
        }

        /// <summary>
        /// Makes the tag-name boxes behave like radio buttons and stores the choice in the live
        /// criteria.
        /// </summary>
        private void DataIsCheckedChanged(object sender, EventArgs e)
        {
            var tagCheckCtlData = sender as CheckBoxControlData;
            if (tagCheckCtlData != null)
            {
                if (tagCheckCtlData.IsChecked)
                {
                    foreach (CheckBoxControlData ctlData in TagNameCol)
                    {
                        // Other boxes are cleared through SetISChecked rather than the IsChecked
                        // setter that the else branch uses.
                        if (!ReferenceEquals(ctlData, tagCheckCtlData)) ctlData.SetISChecked(false);
                    }

                    // "全部" clears the filter (null); any other box filters on that single tag
                    // name.
                    _queryTagData.tagNames = ReferenceEquals(tagCheckCtlData, _allTagNameCheck)
                        ? null : tagCheckCtlData.ControlName;
                }
                else
                {
                    // Unchecking the selected box re-checks it, so one box stays selected.
                    tagCheckCtlData.IsChecked = true;
                }
            }
        }
        #endregion

        #region 分页工具栏命令

        private void ExFirstPageCmd()
        {
            _currentPage = 1;
            QueryFrameTag();
        }

        /// <summary>
        /// No bounds check here; InitUIData disables this button on page 1.
        /// </summary>
        private void ExLastPageCmd()
        {
            _currentPage--;
            QueryFrameTag();
        }

        private void ExNextPageCmd()
        {
            _currentPage++;
            QueryFrameTag();
        }

        private void ExEndPageCmd()
        {
            _currentPage = _totalPage;
            QueryFrameTag();
        }
        #endregion

        #region 通用方法
        /// <summary>
        /// 根据查询条件获取帧标记并分页
        /// </summary>
        private void OnQueryCmd(MQueryFrameTagInfo tagData)
        {
            _frameTagDic.Clear();
            
            bool isTip;
            if (_frameTagA.QueryFrameTag(tagData, out isTip))
            {
                int totalCount = _frameTagA.FrameTagList.Count;
                if (totalCount > 0)
                {
                    _currentPage = 1;
                    _gotoPage = 1;
                    // Ceiling division: 45 rows give (45 + 19) / 20 = 3 pages holding 20, 20 and 5
                    // rows.
                    _totalPage = (totalCount + _pageSize - 1) / _pageSize;

                    //数据分页处理
                    int count = 0;
                    for (int i = 0; i < _totalPage; i++)
                    {
                        var frameTagList = new List<MFrameTag>();
                        // Stops adding once count reaches totalCount, so only the last page can be
                        // short.
                        for (int j = 0; j < _pageSize; j++)
                        {
                            if (count < totalCount)
                            {
                                frameTagList.Add(_frameTagA.FrameTagList[count]);
                                count++;
                            }
                        }

                        _frameTagDic.Add(i + 1, frameTagList);
                    }

                    // Remembered only when rows came back, so a later DelRefresh reruns the last
                    // query that produced rows.
                    _queryTagDataTemp = tagData;
                    return;
                }
                // Success with zero rows leaves _currentPage, _totalPage and _gotoPage as they
                // were.
                MessageBox.Show("无匹配当前查询条件的帧标记记录！");
            }
            else
            {
                // A failed query shows the error string from ErrorMsgCom.
                MessageBox.Show(ErrorMsgCom.GetErrorResourceStr());
            }
        }

        /// <summary>
        /// Rebuilds the visible rows for _currentPage; a missing page leaves the list empty and
        /// skips InitUIData, so the buttons keep their state.
        /// </summary>
        private void QueryFrameTag()
        {
            ObjectControlS.Clear();

            List<MFrameTag> frameTagList;
            _frameTagDic.TryGetValue(_currentPage, out frameTagList);
            if (frameTagList != null)
                CreateObjectControlS(frameTagList);
            
            ManageIsCheckAll();
            NotifyChange();
        }

        /// <summary>
        /// Each row is parented to this operator, and the paging buttons are refreshed after the
        /// rows are built.
        /// </summary>
        private void CreateObjectControlS(IEnumerable<MFrameTag> frameTagList)
        {
            foreach (var frameTag in frameTagList)
            {
                ObjectControlS.Add(new FrameTag(frameTag, _frameTagA) { ParentObject = this });
            }

            InitUIData();
        }

        /// <summary>
        /// Writes the rows to an .xls sheet via NPOI HSSF, with one header row of resource strings
        /// and one column per property after the first.
        /// </summary>
        private void SaveExcel(string filename, List<MFrameTag> frameTagList)
        {
            try
            {
                IWorkbook workbook = new HSSFWorkbook();
                ISheet sheet = workbook.CreateSheet("Sheet1");
                IRow rowHeader = sheet.CreateRow(0);

                //写入表头
                var type = typeof(MFrameTag);
                var propertyArray = type.GetProperties();
                // Starts at 1, skipping the first property GetProperties returns, so property i
                // goes to column i - 1.
                for (int i = 1; i < propertyArray.Length; i++)
                {
                    var propertyInfo = propertyArray[i];
                    // The header text is the resource string keyed by the property name plus
                    // "FTHeader".
                    var headerStr = ResourceCom.GetString(propertyInfo.Name + "FTHeader");
                    rowHeader.CreateCell(i - 1).SetCellValue(headerStr);
                }

                //写入数据
                foreach (MFrameTag frameTag in frameTagList)
                {
                    // The row number is the list position plus 1, leaving row 0 for the header.
                    var rowIndex = frameTagList.IndexOf(frameTag) + 1;
                    var rowData = sheet.CreateRow(rowIndex);

                    for (int i = 1; i < propertyArray.Length; i++)
                    {
                        var propertyInfo = propertyArray[i];
                        var dataObj = propertyInfo.GetValue(frameTag, null);
                        // Type 0 is written as 自动 and any other value as 手动.
                        if (propertyInfo.Name == "Type") dataObj = (int)dataObj == 0 ? "自动" : "手动";

                        // A null property value throws here; the catch below reports it, and the
                        // file is not written.
                        rowData.CreateCell(i - 1).SetCellValue(dataObj.ToString()); 
                    }
                }
                
                // FileMode.Create overwrites an existing file with the same name.
                var sw = new System.IO.FileStream(filename, System.IO.FileMode.Create);
                workbook.Write(sw);
                sw.Close();
            }
            catch (Exception ex)
            {
                // Any failure is shown in a message box and not rethrown.
                MessageBox.Show("Excel操作失败：" + ex.Message, "系统提示");
            }
        }

        /// <summary>
        /// With one page the paging bar is marked as not needed; otherwise each button is enabled
        /// from the position, e.g. page 1 of 3 turns first and previous off and next and end on.
        /// </summary>
        private void InitUIData()
        {
            if (_totalPage == 1)
            {
                _isHaveResult = false;
            }
            else
            {
                _isHaveResult = true;
                if (_currentPage == 1)
                {
                    _firstPageBT.IsEnabled = false;
                    _lastPageBT.IsEnabled = false;
                }
                else
                {
                    _firstPageBT.IsEnabled = true;
                    _lastPageBT.IsEnabled = true;
                }

                if (_currentPage == _totalPage)
                {
                    _nextPageBT.IsEnabled = false;
                    _endPageBT.IsEnabled = false;
                }
                else
                {
                    _nextPageBT.IsEnabled = true;
                    _endPageBT.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Resets paging to 0 and drops the cached pages; fields are written directly, so callers
        /// raise the change notice.
        /// </summary>
        private void CleanUIData()
        {
            ObjectControlS.Clear();
            _frameTagDic.Clear();
            _currentPage = 0;
            _totalPage = 0;
            _gotoPage = 0;
            _isHaveResult = false;
        }

        /// <summary>
        /// 时间轴视频播放帧标记查询
        /// </summary>
        public void TimeLineQuery()
        {
            // Runs the query on a new thread so the assist call does not block the UI thread.
            var thread = new Thread(TimeLineQueryThread);
            thread.Start();
        }

        /// <summary>
        /// Uses the live _queryTagData, with no copy and no nulling of time ranges, and lists every
        /// result without paging.
        /// </summary>
        private void TimeLineQueryThread()
        {
            bool isTip;

            // Invoke is synchronous, so the list is cleared before the query starts.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ObjectControlS.Clear();
            }));
  
            // Failures and empty results are silent here; the list just stays empty.
            if (_frameTagA.QueryFrameTag(_queryTagData, out isTip))
            {
                if (_frameTagA.FrameTagList.Count > 0)
                {
                    // Rows are added through the dispatcher, since ObjectControlS is changed on
                    // the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (MFrameTag frameTag in _frameTagA.FrameTagList)
                    {
                        ObjectControlS.Add(new FrameTag(frameTag, _frameTagA) { ParentObject = this });
                    }
                    }));
                }
            }
        }

        #endregion

    }

}
