/*
 * Shows planar maps as documents in the docking manager and keeps the explorer's current map in
 * step with the active document. On load with no open documents, the first map in the data
 * operator is shown. Each new map document gets a Closed handler that clears that map's data,
 * removes the document, and shows the default layout again when the last document closes.
 * CloseAllDocument sets _isCloseAll while it runs so that bulk closing does not reopen a map.
 * ShowPlanExplorerControl reuses a document already bound to the same map instead of opening a
 * second one.
 */
using System;
using System.Linq;
using System.Windows;
using AvalonDock;
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main {
    /// <summary>
    /// 平面地图的停靠操作
    /// </summary>
    public class PlanarMapDockOperator : ADockOperator {
        private readonly PlanarMapDataOperator _planarMapOper;
        private bool _isCloseAll = false;

        public PlanarMapDockOperator(PlanarMapDataOperator planarMapOper) {
            _planarMapOper = planarMapOper;
        }

        /// <summary>
        /// 当停靠管理器加载事件
        /// </summary>
        protected override void DockingManagerLoaded(object sender, RoutedEventArgs e) {
            // When _isload is set, the method returns before both the default layout and the event
            // subscription.
            if (_isload) return;
            if (_documentOper.Documents.Count <= 0) {
                OnDefaultLayout();
            }

            _dockingManager.ActiveContentChanged += DockingManagerActiveContentChanged;
        }

        private void DockingManagerActiveContentChanged(object sender, EventArgs e) {
            // Any missing link in the chain, from the menu module to the active document's map
            // item, ends the handler without change.
            var planarMapManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (planarMapManageContent == null) return;

            if (_dockingManager == null) return;
            var activeContent = _dockingManager.ActiveDocument;
            if (activeContent == null) return;
            var planarMapItem = activeContent.DataContext as PlanarMapItem;
            if (planarMapItem == null) return;

            // CurrentObject is assigned only when it differs, so activating the document of the
            // map that is already current causes no reassignment.
            if (planarMapManageContent.PlanarMapExplorerOper.PlanarMapOper.CurrentObject != planarMapItem)
                planarMapManageContent.PlanarMapExplorerOper.PlanarMapOper.CurrentObject = planarMapItem;
        }

        /// <summary>
        /// 默认布局
        /// </summary>
        protected override void OnDefaultLayout() {
            // Only the first object is considered. With an empty list, or a first entry that is
            // not a PlanarMapItem, nothing opens.
            if (_planarMapOper.ObjectControlS.Count > 0) {
                var planarMap = _planarMapOper.ObjectControlS[0] as PlanarMapItem;
                if (planarMap != null) ShowPlanExplorerControl(planarMap);
            }
        }

        /// <summary>
        /// 显示平面地图的地图控件
        /// </summary>
        /// <param name="planarMap">平面地图</param>
        public void ShowPlanExplorerControl(PlanarMapItem planarMap) {
            if (_dockingManager == null) return;
            // Documents are matched by reference on DataContext. The loop returns on the first
            // match, activating it only if it is not already active.
            var docContents = _dockingManager.Documents.Where(docContent => docContent.DataContext == planarMap);
            foreach (var documentContent in docContents) {
                if (!documentContent.IsActiveContent)
                    documentContent.Activate();
                return;
            }

            // The control is created by name. If the result is not a FrameworkElement, userControl
            // is null and the document still opens with null content.
            var userControl = CreatorCom.CreateObject("SVCP", "BELLETO.View.Main", "PlanarMapMapCtl") as FrameworkElement;
            if (userControl != null) userControl.DataContext = planarMap;
            var newDocContent = _documentOper.ShowNewDocument(planarMap);
            if (newDocContent == null) return;
            newDocContent.Title = planarMap.Name;
            newDocContent.Tag = planarMap.MPlanarMapItem.ObjName;
            // The handler is attached only to documents created here, so reused documents keep
            // their original subscription.
            newDocContent.Closed += DocumentContentClosed;
            newDocContent.Content = userControl;
            if (!newDocContent.IsActiveContent) newDocContent.Activate();
        }


        /// <summary>
        /// 当文档关闭时
        /// </summary>
        private void DocumentContentClosed(object sender, EventArgs e) {
            var docContent = sender as DocumentContent;
            if (docContent == null) return;
            var planarMap = docContent.DataContext as PlanarMapItem;
            if (planarMap != null) {
                // The map's data is cleared before its document is removed from the document
                // operator.
                planarMap.PanarMapItemOper.CleanData();
            }

            DocumentOper.RemoveDocument(docContent);
            // Closing the last of two documents normally leaves the count at 0 and reopens the
            // first map. During CloseAllDocument the flag is true, so nothing reopens.
            if (!_isCloseAll && DocumentOper.Documents.Count == 0) OnDefaultLayout();
        }

        /// <summary>
        /// 设置激活的文档
        /// </summary>
        public bool SetActivateDocument(PlanarMapItem planarMapItem) {
            foreach (Document doc in _documentOper.Documents) {
                var contentPane = doc.Content;
                var planarMap = contentPane.DataContext as PlanarMapItem;
                if (planarMap == null) continue;
                // Matching here is by ID rather than by reference. A matching document that is
                // already active is skipped, so false means either no match or already active.
                if (planarMap.MPlanarMapItem.ID != planarMapItem.MPlanarMapItem.ID || contentPane.IsActiveContent) continue;
                contentPane.Activate();
                return true;
            }

            return false;
        }
        /// <summary>
        /// 关闭所有文档
        /// </summary>
        public void CloseAllDocument() {
            // The flag only brackets the bulk close so that DocumentContentClosed skips the
            // default layout for each closed document.
            _isCloseAll = true;
            _documentOper.CloseAllDocument();
            _isCloseAll = false;
        }
    }
}
