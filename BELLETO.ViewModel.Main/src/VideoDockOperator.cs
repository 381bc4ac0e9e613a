/*
 * Manages AvalonDock document tabs that each host one video view, using the view operator's window
 * operators as their data. On first load it restores the saved layout of the currently selected
 * system layout, falling back to one default tab when no document results. It then tracks the
 * active document to set the view operator's CurrentObject. Documents created by deserialization,
 * by the default layout or by ShowVideoWinControl all get the same view element and the same
 * Closing handler. That handler refuses to close the last tab unless CleanData is closing
 * everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using AvalonDock;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class VideoDockOperator : ADockOperator
    {
        private readonly VideoViewOperator _videoViewOper;
        /// <summary>
        /// Set when a floating document closes, so the next change to no active document keeps the
        /// current selection.
        /// </summary>
        private bool _isfloatClose;
        /// <summary>
        /// True only while CleanData closes all documents; it bypasses the last-tab guard.
        /// </summary>
        private bool _isControlClose;
        private ICommand _addVideoViewCommand;

        public VideoDockOperator(VideoViewOperator oper)
        {
            _videoViewOper = oper;
        }

        protected override void DockingManagerLoaded(object sender, RoutedEventArgs e)
        {
            if (_isload)
                return;
            if (GlobalBinding.Instance.SysConfigOper.LayoutOper != null && GlobalBinding.Instance.SysConfigOper.LayoutOper.CurrentObject != null)
            {
                var windowsLayout = GlobalBinding.Instance.SysConfigOper.LayoutOper.CurrentObject as Layout;
                if (windowsLayout != null)
                    OnRestoreLayout(windowsLayout.LayoutName);
            }
            // Also covers a restore that produced no documents, and the case where no layout was
            // selected at all.
            if (_documentOper.Documents.Count.Equals(0))
                OnDefaultLayout();
            _dockingManager.ActiveDocumentChanged += DockingManagerActiveDocumentChanged;
        }

        /// <summary>
        /// 反序列化回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnDeserializationCallback(object sender, DeserializationCallbackEventArgs e)
        {
            if (_videoViewOper != null)
            {
                // Called once per serialized document: e.Name selects the window operator. The
                // created content is handed back through e.Content even when the view element
                // could not be created.
                var view = _videoViewOper.GetVideoWinOper(e.Name, false);
                var content = _documentOper.ShowNewDocument(view);
                var element = CreatorCom.CreateObject("SVCP","BELLETO.View.Main", "VideoViewManageCtl") as FrameworkElement;
                if(element!=null)
                {
                    element.DataContext = view;
                    content.Closing += DocumentContentClosing;
                    content.Content = element;
                    element.DataContext = view;
                }
                e.Content = content;
            }
        }

        protected override void OnDefaultLayout()
        {
            ShowVideoWinControl("视频预览1");
            // Called directly because the handler is attached only after this call in
            // DockingManagerLoaded.
            DockingManagerActiveDocumentChanged(null,null);
        }

        public bool ShowVideoWinControl(string name)
        {
            var view = _videoViewOper.GetVideoWinOper(name, false);
            var element = CreatorCom.CreateObject("SVCP","BELLETO.View.Main", "VideoViewManageCtl") as FrameworkElement;
            if (element != null)
                element.DataContext = view;
            // If showing the document throws, the view is taken back out of the view operator's
            // collection, the message is shown and false is returned.
            try
            {
                var content = _documentOper.ShowNewDocument(view);
                if (content != null)
                {
                    content.Closing += DocumentContentClosing;
                    content.Content = element;
                    if (!content.IsActiveContent)
                        content.Activate();
                }
            }
            catch (Exception e)
            {
                _videoViewOper.ObjectControlS.Remove(view);
                Xceed.Wpf.Toolkit.MessageBox.Show(e.Message);
                return false;
            }
            return true;
        }

        private void DocumentContentClosing(object sender, CancelEventArgs e)
        {
            if (!_isControlClose)
            {
                // The user cannot close a single remaining document; setting e.Cancel keeps it
                // open.
                if (_documentOper.Documents.Count == 1)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("最后一个“视频预览”标签不能执行关闭！");
                    e.Cancel = true;
                    return;
                }
            }

            var documentContent = sender as DocumentContent;
            if (_documentOper.Documents.Cast<Document>().Any(document => Equals(document.Content, documentContent)))
            {
                if(documentContent != null)
                {
                    if (documentContent.IsFloating) _isfloatClose = true;
                    // The window operator can veto the close: when DocContentCloseAll returns
                    // false, the close is cancelled and the document is not removed.
                    var videoWinOper =
                        ((FrameworkElement)documentContent.Content).DataContext as ExVideoWinOperator;
                    if (videoWinOper != null)
                        if (!videoWinOper.DocContentCloseAll())
                        {
                            e.Cancel = true;
                            return;
                        }
                    _documentOper.RemoveDocument(documentContent);
                }
            }
        }

        private void DockingManagerActiveDocumentChanged(object sender, EventArgs e)
        {
            // Skips updates while the view operator holds more windows than docked plus floating
            // documents, for example 3 windows against 2 documents and no floating windows.
            if (_videoViewOper.ObjectControlS.Count > _dockingManager.Documents.Count + _dockingManager.FloatingWindows.Count()) return;
            //当文档不为空
            if (_dockingManager.ActiveDocument != null)
            {
                var mc = _dockingManager.ActiveDocument;
                if (mc.DataContext is VideoWinOperator)
                {
                    _videoViewOper.CurrentObject = mc.DataContext as ControlData;
                }
            }
            else
            {
                // With no active document the selection is cleared, except right after a floating
                // document has closed; in that case only the flag is reset.
                if (!_isfloatClose)
                    _videoViewOper.CurrentObject = null;
                if (_isfloatClose)
                    _isfloatClose = false;
            }
        }

        public override void CleanData()
        {
            _isControlClose = true;
            _documentOper.CloseAllDocument();
            _isControlClose = false; 
        }

        public ICommand AddVideoViewCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                return _addVideoViewCommand ?? (_addVideoViewCommand = new DelegateCommand(param => ExAddVideoViewCommand(param)));
            }
        }

        private void ExAddVideoViewCommand(object param)
        {
            _videoViewOper.VideoWinName = AutoSetVideoWinName();
            var windowData = new WindowData
            {
                WinName = "添加视频预览",
                RefStr = "AddVideoViewCtl",
                DataContext = _videoViewOper
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(windowData);
        }

        /// <summary>
        /// Returns the lowest unused numbered name starting at 1: if the names ending in 1 and 3
        /// are taken, index 2 is returned. Every item of ObjectControlS must be a VideoWinOperator
        /// for the Cast to succeed.
        /// </summary>
        public string AutoSetVideoWinName()
        {
            var index = 1;
            while (true)
            {
                var videoWinName = "视频预览" + index;
                if (!_videoViewOper.ObjectControlS.Cast<VideoWinOperator>().Any(videoWinOper => videoWinOper.ControlName == videoWinName))
                    return videoWinName;
                index++;
            }
        }

    }
}
