/*
 * Manages the AvalonDock document area for plans and groups. On load it opens a default document.
 * After that it opens one document per plan or group, reusing an open document whose title
 * matches. ShowPlanExplorerControl and ShowGroupExplorerControl create the view by name, bind it
 * to the view model and hook the closing and closed handlers. Closing clears the view model's data
 * and drops the document from _documentOper, and closing the last document reopens the default
 * one. _currentDataContext follows the active document.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AvalonDock;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
	/// AvalonDock操作管理类
	/// </summary>
    public class PlanDockOperator : ADockOperator
    {
        private readonly PlanOperator _planOperator;
        private readonly GroupOperator _groupOper;
        /// <summary>
        /// When true, closing a playing plan asks no question and emptying the dock does not reopen
        /// the default document; DockingManagerLoaded resets it to false.
        /// </summary>
        public bool _isAllClosed;

        /// <summary>
        /// Holds the plan or group bound to the active document, or null when no document is
        /// active.
        /// </summary>
        private ControlData _currentDataContext;
        public PlanDockOperator(PlanOperator oper, GroupOperator groupOper)
        {
            _planOperator = oper;
            _groupOper = groupOper;
        }
        
        /// <summary>
		/// 得到当前激活的Document控件的DataContext
		/// </summary>
		public ControlData CurrentDataContext
		{
            get
            {
                return _currentDataContext;
            }
		}
		/// <summary>
		/// 加载DockingManager控件时候加载默认布局
		/// </summary>
		protected override void DockingManagerLoaded(object sender, RoutedEventArgs e)
		{
			// _isload comes from the base class; once it is set, later Loaded events add no second
			// default layout and no second ActiveDocumentChanged subscription.
			if (_isload) return;
			if (_documentOper.Documents.Count <= 0)
				OnDefaultLayout();
		    // This is subscribed after OnDefaultLayout runs, which is why OnDefaultLayout sets
		    // _currentDataContext itself.
		    _dockingManager.ActiveDocumentChanged += DockingManagerActiveDocumentChanged;
            _isAllClosed = false;
		}

        private void DockingManagerActiveDocumentChanged(object sender, EventArgs e)
        {
            if (_dockingManager.ActiveDocument != null)
            {
                var content = _dockingManager.ActiveDocument;
                // A document whose DataContext is not a ControlData also yields null.
                _currentDataContext = content.DataContext as ControlData;
            }
            else
                _currentDataContext = null;
        }

        /// <summary>
        /// Opens the first plan if the plan list starts with a VMPlan, and otherwise falls back to
        /// the first group. With neither, nothing opens and _currentDataContext keeps its value.
        /// </summary>
        protected override void OnDefaultLayout()
		{
		    if (_planOperator != null)
		    {
                if (_planOperator.ObjectControlS.Count > 0)
                {
                    var plan = _planOperator.ObjectControlS[0] as VMPlan;
                    if (plan != null)
                    {
                        ShowPlanExplorerControl(plan);
                        _currentDataContext = plan;
                        return;
                    }
                }
		    }
            if (_groupOper != null)
            {
                if (_groupOper.ObjectControlS.Count > 0)
                {
                    var group = _groupOper.ObjectControlS[0] as VMGroup;
                    if (group != null)
                    {
                        ShowGroupExplorerControl(group);
                        _currentDataContext = group;
                    }
                }
            }
		}

        /// <summary>
        /// 显示一个新的文档窗口
        /// </summary>
        /// <param name="plan"></param>
        public void ShowPlanExplorerControl(VMPlan plan)
        {
            var planExItemCtl = CreatorCom.CreateObject("SVCP", "BELLETO.View.Main", "GroupPlanExItemCtl") as FrameworkElement;
            if (planExItemCtl != null)
                planExItemCtl.DataContext = plan;
            // Documents are matched by comparing their title with ControlName, so two items
            // sharing a ControlName share one document; a match is only brought to the front.
            foreach (Document document in _documentOper.Documents)
            {
                if (document.Content.Title == plan.ControlName)
                {
                    if (!document.Content.IsActiveContent)
                        document.Content.Activate();
                    return;
                }
            }
            // ShowNewDocument receives the plan itself; the handlers and the created view are
            // attached only when it returns a document.
            var item = _documentOper.ShowNewDocument(plan);
            if (item != null)
            {
                item.Closing += DocumentContentClosing;
                item.Closed += DocumentContentClosed;
                item.Content = planExItemCtl;
                if (!item.IsActiveContent)
                    item.Activate();
            }
        }

        public void ShowGroupExplorerControl(VMGroup group)
        {
            var groupExItemCtl = CreatorCom.CreateObject("SVCP", "BELLETO.View.Main", "GroupPlanGroupDetialCtl") as FrameworkElement;
            if (groupExItemCtl != null)
                groupExItemCtl.DataContext = group;
            foreach (Document document in _documentOper.Documents)
            {
                if (document.Content.Title == group.ControlName)
                {
                    if (!document.Content.IsActiveContent)
                        document.Content.Activate();
                    return;
                }
            }
            var item = _documentOper.ShowNewDocument(group);
            if (item != null)
            {
                item.Closing += DocumentContentClosing;
                item.Closed += DocumentContentClosed;
                item.Content = groupExItemCtl;
                if (!item.IsActiveContent)
                    item.Activate();
            }
        }

        private void DocumentContentClosed(object sender, EventArgs e)
        {
            // Reopening the default layout when the last document closes keeps the dock from
            // staying empty, unless _isAllClosed is true.
            if (_documentOper.Documents.Count == 0 && !_isAllClosed)
                OnDefaultLayout();
        }

        /// <summary>
        /// 关闭文档处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentContentClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var documentContent = sender as DocumentContent;
            // Documents that are not in _documentOper's list close without confirmation, cleanup
            // or removal.
            if (_documentOper.Documents.Cast<Document>().Any(document => Equals(document.Content, documentContent)))
            {
                if (documentContent != null)
                {
                    var plan = documentContent.DataContext as VMPlan;
                    if (plan != null)
                    {
                        // Closing a plan that is running a loop patrol needs confirmation;
                        // answering No cancels the close and leaves the plan untouched.
                        if (plan.IsPlay && !_isAllClosed)
                        {
                            var rest = Xceed.Wpf.Toolkit.MessageBox.Show("正在执行轮巡，是否继续关闭？", "提示", MessageBoxButton.YesNo);
                            if (rest == MessageBoxResult.No)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }
                        // CleanData runs only once the close is going ahead, and before the
                        // document is removed from the list.
                        plan.CleanData();
                    }
                    var group = documentContent.DataContext as VMGroup;
                    if (group != null)
                        group.CleanData();
                }
                _documentOper.RemoveDocument(documentContent);
            }
        }

        public void CloseAllDocument()
        {
            // _isAllClosed is not changed here, so its current value still decides the prompts and
            // the default reopen in the handlers.
            _documentOper.CloseAllDocument();
        }
    }
}
