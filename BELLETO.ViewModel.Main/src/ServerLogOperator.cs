/*
 * Drives the server log page. It runs queries on a background task and shows the results fifty to
 * a page, with numbered page buttons. A query clears earlier results, fetches logs through the
 * server log assist, wraps each record as a row, sorts the rows newest first and numbers them from
 * 1. Paging rebuilds the buttons around the current page and copies that page's slice into the
 * displayed collection. Query and page changes take a lock on this object, and export writes
 * either the current page or all results to an Excel file.
 */
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Application = System.Windows.Application;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 服务器日志运算器
    /// </summary>
    public class ServerLogOperator : ConfigControl
    {
        /// <summary>
        /// CurrentPageChanged and BindingUI find the previous and next buttons by comparing labels
        /// with these.
        /// </summary>
        private const string _frontPageDesc = "上一页";
        private const string _nextPageDesc = "下一页";
        /// <summary>
        /// _maxTryCount limits consecutive empty batches in the batched QureyData; _pageSize is
        /// both the rows per page and the batch size asked for there.
        /// </summary>
        private const int _maxTryCount = 3;
        private const int _pageSize = 50;
        private readonly MIServerLogAssist _serverLogA;
        /// <summary>
        /// All rows from the last query, sorted newest first; _serverQureyRDataCol holds only the
        /// current page's slice of it.
        /// </summary>
        private ObservableCollection<ServerLog> _serverQureyDataCol;
        private int _currentPage = 0;
        /// <summary>
        /// Start position for the batched QureyData; ResetCmd sets it back to 0.
        /// </summary>
        private int _startCount = 0;
        private int _totlePageCount = 0;
        private LogConditionOperator _conditionOper;
        private int _pagesCount;
        private bool _isHaveResult;
        /// <summary>
        /// True means no query is running.
        /// </summary>
        private bool _isLoad = true;

        /// <summary>
        /// 当前服务器的日志信息
        /// </summary>
        public ServerLogOperator()
        {
            _serverLogA = GlobalSDKData.ServerLogA;
            _serverQureyDataCol = new ObservableCollection<ServerLog>();
            // The condition object starts with the logged-in user's level, and its type trees are
            // built next. Switching log type afterwards clears all loaded rows through
            // ConditionOperIsTypeChanged.
            _conditionOper = new LogConditionOperator{ParentObject = this,UserLevel =GlobalSDKData.EntityA.HostServer.LoginInfo.UserLevel};
            _conditionOper.CreateTypes(_serverLogA);
            _conditionOper.IsTypeChanged += ConditionOperIsTypeChanged;
        }

        //事件&数据结构的查询方式不同
        private void ConditionOperIsTypeChanged(object sender, EventArgs e)
        {
            // SaveExcel casts every row to the active type's row class, so rows of the previous
            // type are dropped when the type changes.
            InitialiseData();
        }

        /// <summary>
        /// 日志查询的条件
        /// </summary>
        public LogConditionOperator ConditionOPer
        {
            get { return _conditionOper; }
            set
            {
                _conditionOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 日志控制计数器
        /// </summary>
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 可分页数量
        /// </summary>
        public int PagesCount
        {
            get
            {
                // Never less than 1, so an empty result still shows one page, while
                // _totlePageCount itself stays 0.
                if (_totlePageCount > 0)
                {
                    return _pagesCount = _totlePageCount;
                }
                else
                {
                    _pagesCount = 1;
                    return _pagesCount;
                }
            }
        }

        /// <summary>
        /// 日志符合条件的总页码
        /// </summary>
        public int TotlePageCount
        {
            get { return _totlePageCount; }
            set
            {
                _totlePageCount = value;
                NotifyChange();
                // PagesCount derives from this value, so its change is announced too.
                NotifyChange("PagesCount");
            }
        }

        /// <summary>
        /// 是否有匹配条件的日志
        /// </summary>
        public bool IsHaveResult
        {
            get { return _isHaveResult; }
            set
            {
                _isHaveResult = value;
                NotifyChange("IsHaveResult");
            }
        }

        private ObservableCollection<ButtonControlData> _pageControlDataCollection;
        /// <summary>
        /// 日志记录分页控制控件的数据集合类
        /// </summary>
        public ObservableCollection<ButtonControlData> PageControlDataCollection
        {
            get { return _pageControlDataCollection ?? (_pageControlDataCollection = new ObservableCollection<ButtonControlData>()); }
            set
            {
                _pageControlDataCollection = value;
                NotifyChange();
            }
        }


        private ObservableCollection<ServerLog> _serverQureyRDataCol;
        /// <summary>
        /// 查询出来的日志记录
        /// </summary>
        public ObservableCollection<ServerLog> ServerQureyRDataCol
        {
            get { return _serverQureyRDataCol ?? (_serverQureyRDataCol = new ObservableCollection<ServerLog>()); }
            set
            {
                _serverQureyRDataCol = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Set to false while a query runs; ExQureyCmd sets it back to true on every path.
        /// </summary>
        public bool IsLoad
        {
            get { return _isLoad; }
            set
            {
                _isLoad = value;
                NotifyChange("IsLoad");
            }
        }

        public ICommand _qureyCmd;

        /// <summary>
        /// 查询日志命令
        /// </summary>
        public ICommand QureyCmd
        {
            get { return _qureyCmd ?? (_qureyCmd = new DelegateCommand(param => ExQureyCmd())); }
        }

        private void ExQureyCmd()
        {
            //执行当前查询命令时需同步刷新控件
            //1.判断是否存在操作命令
            IsLoad = false;
            // A failed check shows its own message and re-enables loading without touching the
            // current results.
            if (!_conditionOper.TestData())
            {
                IsLoad = true;
                return;
            }

            // Earlier rows and page buttons are cleared on the calling thread before the
            // background query starts.
            InitialiseData();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // QureyData returns false when no query object could be built or the assist
                    // call failed, and the error text then comes from ErrorMsgCom. Page 1 is shown
                    // only when at least one row came back.
                    if (!QureyData())
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(ErrorMsgCom.GetErrorResourceStr())));
                    else
                    {
                        if (!_isHaveResult) Application.Current.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show("无匹配当前查询条件的日志记录！")));
                        else
                        {
                            CurrentPageChanged(1);
                            CurrentPage = 1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only traced; the finally block re-enables IsLoad in every
                    // case.
                    Trace.WriteLine("ServerLog:" + ex.Message);
                }
                finally
                {
                    IsLoad = true;
                }
            }
            );
        }

        private ICommand _exportCmd;

        /// <summary>
        /// 导出当前日志清单
        /// </summary>
        public ICommand ExportCmd
        {
            get { return _exportCmd ?? (_exportCmd = new DelegateCommand(param => ExExportCmd())); }
        }

        private void ExExportCmd()
        {
            var fileame = "";

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "日志文件(.xls)|*.xls|日志文件(.xlsm)|*.xlsm",
                };
            // No dialog is shown and nothing is exported when the current page is empty. Rows are
            // sorted newest first, so the first row's time is the latest and the last row's the
            // earliest, and the file name lists the earliest time first. Only the current page's
            // rows are written.
            if (_serverQureyRDataCol == null || _serverQureyRDataCol.Count == 0) return;
            var starttime = Convert.ToDateTime(_serverQureyRDataCol.First().Time).ToString("yyyy_MM_dd_HH_mm_ss");
            var endtime =
                Convert.ToDateTime(_serverQureyRDataCol.Last().Time).ToString("yyyy_MM_dd_HH_mm_ss");
            if (_conditionOper.IsOperatorLog)
            {
                saveFileDialog.FileName = string.Format("PVG操作日志({0}至{1})", endtime, starttime);
            }
            else
            {
                saveFileDialog.FileName = string.Format("PVG事件日志({0}至{1})", endtime, starttime);
            }

            if (saveFileDialog.ShowDialog() == true)
            {
                fileame = saveFileDialog.FileName;
            }
            // An empty name means the dialog was cancelled.
            if (fileame != "")
            {
                var list = _serverQureyRDataCol.ToList();
                SaveExcel(fileame, list);
            }
        }

        private ICommand _exportAllCmd;

        /// <summary>
        /// 导出当前全部的日志清单
        /// </summary>
        public ICommand ExportAllCmd
        {
            get { return _exportAllCmd ?? (_exportAllCmd = new DelegateCommand(param => ExExportAllCmd())); }
        }

        private void ExExportAllCmd()
        {
            var fileame = "";

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "日志文件(.xls)|*.xls|日志文件(.xlsm)|*.xlsm",
                };
            // Same flow as ExExportCmd, but it writes every row of the last query instead of the
            // current page.
            if (_serverQureyDataCol == null || _serverQureyDataCol.Count == 0) return;
            var starttime = Convert.ToDateTime(_serverQureyDataCol.First().Time).ToString("yyyy_MM_dd_HH_mm_ss");
            var endtime =
                Convert.ToDateTime(_serverQureyDataCol.Last().Time).ToString("yyyy_MM_dd_HH_mm_ss");
            if (_conditionOper.IsOperatorLog)
            {
                saveFileDialog.FileName = string.Format("PVG操作日志({0}至{1})", endtime, starttime);
            }
            else
            {
                saveFileDialog.FileName = string.Format("PVG事件日志({0}至{1})", endtime, starttime);
            }

            if (saveFileDialog.ShowDialog() == true)
            {
                fileame = saveFileDialog.FileName;
            }
            if (fileame != "")
            {
                var list = _serverQureyDataCol.ToList();
                SaveExcel(fileame, list)
                    ;
            }
        }

        private ICommand _clearCmd;

        /// <summary>
        /// 清除日志记录命令
        /// </summary>
        public ICommand ClearCmd
        {
            get { return _clearCmd ?? (_clearCmd = new DelegateCommand(param => ExClearQureyDataCmd())); }
        }

        /// <summary>
        /// Clears rows and page buttons, and CurrentPageChanged(0) marks that there is no result.
        /// The total is written to the field, bypassing the TotlePageCount setter.
        /// </summary>
        private void ExClearQureyDataCmd()
        {
            //清除日志记录
            _serverQureyDataCol.Clear();
            _serverQureyRDataCol.Clear();
            _pageControlDataCollection = new ObservableCollection<ButtonControlData>();
            CurrentPageChanged(0);
            CurrentPage = 0;
            _totlePageCount = 0;
            NotifyChange();
        }

        private ICommand _resetCmd;

        /// <summary>
        /// 清除查询条件命令
        /// </summary>
        public ICommand ResetCmd
        {
            get { return _resetCmd ?? (_resetCmd = new DelegateCommand(param => ExClearConditionCmd())); }
        }

        private void ExClearConditionCmd()
        {
            // Rebuilds both type trees with everything selected, then ResetData resets the times
            // and other fields of the active branch.
            _startCount = 0;
            //清除查询条件
            _conditionOper.CreateTypes(_serverLogA);
            _conditionOper.ResetData();
        }

        private ICommand _gotoPageCmd;
        /// <summary>
        /// 是否跳转到指定页码
        /// </summary>
        public ICommand GotoPageCmd
        {
            get { return _gotoPageCmd ?? (_gotoPageCmd = new DelegateCommand(param => ExControlCommand(param))); }
        }

        /// <summary>
        /// 首页
        /// </summary>
        private ICommand _firstPageCmd;
        public ICommand FirstPageCmd
        {
            get
            {
                return _firstPageCmd ?? (_firstPageCmd = new DelegateCommand(param =>
                {
                    GotoPage(1);
                }));
            }
        }

        /// <summary>
        /// 尾页
        /// </summary>
        private ICommand _lastPageCmd;
        public ICommand LastPageCmd
        {
            get
            {
                return _lastPageCmd ?? (_lastPageCmd = new DelegateCommand(param =>
                {
                    // With no results _totlePageCount is 0, and CurrentPageChanged(0) only clears
                    // IsHaveResult.
                    GotoPage(_totlePageCount);
                }));
            }
        }

        /// <summary>
        /// 计数符合条件的总页码
        /// </summary>
        /// <param name="logCount"></param>
        private void MathTotlePageCount(int logCount)
        {
            // 计数总页码
            var totle = logCount / _pageSize + (logCount % _pageSize == 0 ? 0 : 1);
            // Ceiling division by the page size: 120 logs give 120/50 = 2, plus 1 for the
            // remaining 20, so 3 pages; 100 give exactly 2; 0 gives no result.
            if (totle == 0)
            {
                _isHaveResult = false;
                TotlePageCount = 0;
            }
            else
            {
                _isHaveResult = true;
                TotlePageCount = totle;
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitialiseData()
        {
            ExClearQureyDataCmd();
        }

        /// <summary>
        /// 页码变更通知
        /// </summary>
        /// <param name="page">当前页码.赋值0表示清除数据</param>
        private void CurrentPageChanged(int page)
        {
            // Page 0 is the clear signal used by ExClearQureyDataCmd; with no pages the call also
            // only clears IsHaveResult.
            if (page == 0)
            {
                _isHaveResult = false;
                NotifyChange("IsHaveResult");
                return;
            }
            if (_totlePageCount == 0)
            {
                _isHaveResult = false;
                NotifyChange("IsHaveResult");
                return;
            }
            _isHaveResult = true;
            BindingUI(page);
            // Sets enabled states after BindingUI has rebuilt the buttons. One page disables both
            // previous and next, the last page disables next, the first disables previous, and any
            // middle page enables all. The single-page case is tested first because page 1 is then
            // both first and last.
            if (_totlePageCount == 1) //  页数为1
            {
                foreach (var controdata in PageControlDataCollection)
                {
                    var tmpData = controdata;

                    if (tmpData.ControlName == _frontPageDesc || tmpData.ControlName == _nextPageDesc)
                        tmpData.IsEnabled = false;
                    else
                        tmpData.IsEnabled = true;

                }
            }
            else if (_totlePageCount == page) // 最后一页
            {
                foreach (var controdata in PageControlDataCollection)
                {
                    var tmpData = controdata;
                    tmpData.IsEnabled = tmpData.ControlName != _nextPageDesc;
                }
            }
            else if (page == 1) // 第一页
            {
                foreach (var controdata in PageControlDataCollection)
                {
                    var tmpData = controdata;
                    tmpData.IsEnabled = tmpData.ControlName != _frontPageDesc;
                }
            }
            else // 中间页
            {
                foreach (var controdata in PageControlDataCollection)
                {
                    var tmpData = controdata;
                    tmpData.IsEnabled = true;
                }
            }

            // Marks the numbered button whose label equals the page; the previous and next labels
            // never match.
            foreach (var controdata in PageControlDataCollection)
            {
                var tmpData = controdata;
                tmpData.IsSelected = tmpData.ControlName == page.ToString();
            }

            NotifyChange();
        }

        /// <summary>
        /// 生成绑定页码的按钮
        /// </summary>
        /// <param name="page">当前页码</param>
        private void BindingUI(int page)
        {
            _pageControlDataCollection = new ObservableCollection<ButtonControlData>();
            // Shows up to five numbered buttons, the page and two on either side, with the window
            // shifted right near the start and cut at the last page. Example: page 1 of 10 gives
            // count 3 and buttons 1 to 5; page 7 of 8 gives 5 to 8; page 1 of 2 gives 1 and 2.
            var count = page < 3 ? 3 : page;
            var title = _totlePageCount < count + 2 ? _totlePageCount : count + 2;
            for (var i = (count - 2); i <= title; i++)
            {
                AddPageButton(i.ToString(), i, true);
            }
            if (_pageControlDataCollection.All(x => x.ControlName != _nextPageDesc))
            {
                // Next is appended with int.MaxValue as its page, and previous is inserted at the
                // front with int.MinValue; ExControlCommand turns those two values into a step of
                // one page.
                var nextButton = AddPageButton(_nextPageDesc, int.MaxValue, true);
                nextButton.Margin = new Thickness(5, 0, 0, 0);
            }
            if (_pageControlDataCollection.All(x => x.ControlName != _frontPageDesc))
            {
                var frontButton = AddPageButton(_frontPageDesc, int.MinValue, false);
                frontButton.Margin = new Thickness(0, 0, 5, 0);
            }
            //获取当前页的数据项目
            var pagerecord = _serverQureyDataCol.Skip(_pageSize * (page - 1)).Take(_pageSize);
            // Skips 50 rows for each earlier page, so page 3 holds rows 101 to 150, or fewer on
            // the last page.
            _serverQureyRDataCol = new ObservableCollection<ServerLog>(pagerecord);
        }

        private void SaveExcel(string filename, List<ServerLog> collection)
        {
            try
            {
                // Rows are cast to the row class of the active log type, so every row has to be of
                // that class. Export errors are shown in a message box rather than thrown.
                if (_conditionOper.IsEventLog)
                {
                    NPOICom.ExportDataToExcelFile(filename, collection.Cast<ServerEventLog>().ToList());
                }
                else
                {
                    NPOICom.ExportDataToExcelFile(filename, collection.Cast<ServerOperatorLog>().ToList());
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Excel操作失败：" + ex.Message, "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void ExControlCommand(object args)
        {
            // The argument's text is parsed as an int. The previous and next markers change
            // _currentPage before GotoPage runs, so next on page 2 asks for page 3.
            var param = int.Parse(args.ToString());

            if (param == int.MinValue)
            {
                GotoPage(--_currentPage);
            }
            else if (param == int.MaxValue)
            {
                GotoPage(++_currentPage);
            }
            else
            {
                GotoPage(param);
            }
        }

        /// <summary>
        /// 添加页码按钮
        /// </summary>
        /// <param name="name">按钮名</param>
        /// <param name="pageNumber">要跳转的页码</param>
        /// <param name="isNextButton">是否为最后一位</param>
        /// <returns></returns>
        private ButtonControlData AddPageButton(string name, int pageNumber, bool isNextButton)
        {
            // Each button's command captures its own page number. The collection is changed
            // synchronously on the application dispatcher; with no Application the button is
            // returned without being added.
            var obj = new ButtonControlData { ControlName = name, ControlCommand = new DelegateCommand(param => ExControlCommand(pageNumber)) };
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (isNextButton)
                        _pageControlDataCollection.Add(obj);
                    else
                        _pageControlDataCollection.Insert(0, obj);
                }));
            return obj;
        }

        /// <summary>
        /// 转至指定的页码
        /// </summary>
        /// <param name="pageNumber">要跳转的页码</param>
        private void GotoPage(int pageNumber)
        {
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The lock is shared with QureyData, so a page change waits until a
                        // running query has filled the rows.
                        lock (this)
                        {
                            CurrentPageChanged(pageNumber);
                            CurrentPage = pageNumber;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("ServerLog:" + ex.Message);
                    }
                });
        }

        /// <summary>
        /// Fetches up to newData batches of _pageSize rows, each starting at the number of rows
        /// already held. An empty batch is retried without using up an iteration, and a third empty
        /// batch in a row ends the loop. A batch shorter than a page, or isOver from the assist,
        /// also stops it. The page count is then derived from the number of non-empty batches.
        /// </summary>
        private bool QureyData(int newData = 5)
        {
            var isOver = false;

            //根据日志类型确认存放容器
            var logtype = _conditionOper.IsOperatorLog ? ServerLogType.Operator : ServerLogType.Event;

            var lqinfo = _conditionOper.CreateQueryInfo();
            if (lqinfo == null) return false;
            lqinfo.count = _pageSize; // 一次新查询日志的量
            //确认可查询的次数
            var each = newData;

            var totlecount = 0;
            var trycount = 0;

            #region 每次查询newData次

            for (var i = 0; i < each; i++)
            {
                // After the first batch the start position is the count of rows already held, for
                // example 0, then 50, then 100.
                if (_serverQureyDataCol.Count > 0)
                    _startCount = _serverQureyDataCol.Count;
                lqinfo.startPos = _startCount;
                if (!_serverLogA.QureyServerLog(logtype, lqinfo, out isOver))
                    return false;
                int headcount;

                if (logtype == ServerLogType.Event)
                {
                    if (_serverLogA.EventLogList.Count == 0)
                    {
                        trycount++;
                        if (trycount < _maxTryCount)
                        {
                            i--;
                            continue;
                        }
                        break;
                    }
                    trycount = 0;
                    totlecount++;
                    headcount = _serverLogA.EventLogList.Count;
                    // Dispatcher.CurrentDispatcher belongs to the calling thread, so rows are
                    // added on whichever thread runs this method.
                    Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        foreach (var temp in _serverLogA.EventLogList)
                        {
                            var servertemp = new ServerEventLog(temp);
                            // Index continues after the rows already held, plus one page size for
                            // each counted page; with no pages and 50 rows held, the next row is
                            // 51.
                            servertemp.Index = _serverQureyDataCol.Count + 1 + _pageSize * _totlePageCount;
                            _serverQureyDataCol.Add(servertemp);
                        }
                    }));

                    if (headcount < _pageSize || headcount <= 0)
                    {
                        break;
                    }
                }
                else // 因日志类型不同
                {
                    if (_serverLogA.OperatorLogList.Count == 0)
                    {
                        trycount++;
                        if (trycount < _maxTryCount)
                        {
                            i--;
                            continue;
                        }
                        break;
                    }
                    trycount = 0;
                    totlecount++;
                    headcount = _serverLogA.OperatorLogList.Count;
                    Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                    {
                        foreach (var temp in _serverLogA.OperatorLogList)
                        {
                            var servertemp = new ServerOperatorLog(temp);
                            servertemp.Index = _serverQureyDataCol.Count + 1 + _pageSize * _totlePageCount;
                            _serverQureyDataCol.Add(servertemp);
                        }
                    }));

                    if (headcount < _pageSize || headcount <= 0)
                    {
                        break;
                    }
                }

                if (isOver)
                {
                    if (logtype == ServerLogType.Operator)
                        Debug.WriteLine(isOver);
                    break;
                }
            }
            #endregion

            MathTotlePageCount(totlecount);

            return true;
        }

        /// <summary>
        /// 加载日志记录
        /// </summary>
        /// <returns></returns>
        private bool QureyData()
        {
            // Makes one assist call with the full query, under the lock shared with GotoPage. Rows
            // are added and sorted synchronously on the application dispatcher, so the count below
            // sees the complete, sorted collection.
            lock (this)

                //根据日志类型确认存放容器
                {
                    var logtype = _conditionOper.IsOperatorLog ? ServerLogType.Operator : ServerLogType.Event;

                    var lqinfo = _conditionOper.CreateQueryInfo();
                    if (lqinfo == null) return false;
                    var OverMaxQureyCount = false;
                    if (!_serverLogA.QureyServerLog(logtype, lqinfo, out OverMaxQureyCount))
                        return false;

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            switch (logtype)
                            {
                                case ServerLogType.Event:
                                    foreach (var temp in _serverLogA.EventLogList)
                                    {
                                        var servertemp = new ServerEventLog(temp);
                                        _serverQureyDataCol.Add(servertemp);
                                    }
                                    break;
                                case ServerLogType.Operator:
                                    foreach (var temp in _serverLogA.OperatorLogList)
                                    {
                                        var servertemp = new ServerOperatorLog(temp);
                                        _serverQureyDataCol.Add(servertemp);
                                    }
                                    break;
                            }
                            UpdateSort();
                        }));
                    // Sets IsHaveResult and TotlePageCount, which ExQureyCmd reads right after
                    // this returns.
                    MathTotlePageCount(_serverQureyDataCol.Count);
                    return true;
                }
        }

        /// <summary>
        /// 按时间排序
        /// </summary>
        private void UpdateSort()
        {
            //按照日志时间排序
            _serverQureyDataCol = new ObservableCollection<ServerLog>(SortData(null, _serverQureyDataCol));
            // Renumbers after sorting, so the newest log is row 1 and the numbers have no gaps.
            for (var i = 0; i < _serverQureyDataCol.Count; i++)
            {
                _serverQureyDataCol[i].Index = i + 1;
            }
        }

        /// <summary>
        /// 根据RULE规则进行排序
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="list">The list.</param>
        /// <returns>
        /// IList{ServerLog}.
        /// </returns>
        private IList<ServerLog> SortData(object rule, IList<ServerLog> list)
        {
            // The comparison delegate is created once and reused. The sort works on an array copy,
            // so the list passed in keeps its order.
            if (_delegateComparisonLogTime == null)
            {
                _delegateComparisonLogTime = ExComparisonLogTime;
            }
            var array = list.ToArray();
            Array.Sort(array, _delegateComparisonLogTime);
            return array;
        }

        Comparison<ServerLog> _delegateComparisonLogTime;

        private int ExComparisonLogTime(ServerLog first, ServerLog second)
        {
            DateTime firsttime;
            DateTime.TryParse(first.Time, out firsttime);
            DateTime secondtime;
            DateTime.TryParse(second.Time, out secondtime);

            // Comparing the second time to the first gives descending order, newest first. A time
            // that fails to parse becomes DateTime.MinValue and sorts after all others.
            var dcompare = DateTime.Compare(secondtime, firsttime);
            return dcompare;
        }
    }
}
