/*
 * Turns main-menu selections into AvalonDock documents. Each menu button gets one DocumentContent,
 * which is created on first use and kept in a static cache. Its content is replaced from
 * ContentFactory every time the button is shown. Three event-aggregator events drive the class: a
 * selection change shows and activates the document, and the extend-to-window and extend-to-screen
 * events pass a docked document to ShowReturn or ShowScreen. Layouts are saved, restored and
 * removed as XML files under ModuleConfigure\Layout in the application base directory. On first
 * load, the configured layout is restored, or the default layout is built. Whenever a document
 * becomes active, its title goes to the status bar and is published as CurrentContentChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BELLETO.ViewModel.Base;
using AvalonDock;
using System.Windows;
using System.Windows.Controls;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 主窗口的停靠操作者
    /// </summary>
    public class MainDockOperator : ADockOperator
    {
        /// <summary>
        /// Shared by every instance because it is static. It holds one DocumentContent per menu
        /// data object, filled by GetDocumentContentByCache and emptied only by ClearData, so
        /// reselecting a menu reuses its dock document instead of opening a second one.
        /// </summary>
        private static readonly Dictionary<ControlData, DocumentContent> contentDic = new Dictionary<ControlData, DocumentContent>();

        public MainDockOperator()
        {
            GlobalManager.EventAggreator.GetEvent<CurrentMenuItemChangedEvent>().Subscribe(OnCurrentMenuItemChanged);
            GlobalManager.EventAggreator.GetEvent<CurrentMenuItemExtendWinEvent>().Subscribe(OnCurrentMenuItemExtendWin);
            GlobalManager.EventAggreator.GetEvent<CurrentMenuItemExtendScreenEvent>().Subscribe(OnCurrentMenuItemExtendScreen);
        }

        private void OnCurrentMenuItemChanged(MainMenuButton obj)
        {
            // Menu events that arrive before the docking manager is attached are ignored, and they
            // are not replayed later.
            if (_dockingManager == null) { return; }
            var doc = GetDocumentContentByCache(obj);

            // Content is fetched from ContentFactory again on every selection and assigned even
            // when the document is already showing. Show and Activate run only when the document
            // is not the active one.
            doc.Content = ContentFactory.GetContent(obj);
            if (!doc.IsActiveContent)
            {
                doc.Show();
                doc.Activate();
            }
        }

        private void OnCurrentMenuItemExtendWin(MainMenuButton obj)
        {
            if (_dockingManager == null) { return; }
            var doc = GetDocumentContentByCache(obj);

            doc.Content = ContentFactory.GetContent(obj);
            // A floating document is left as it is; only a docked one is passed to
            // ShowReturn(true).
            if (!doc.IsFloating)
            {
                doc.ShowReturn(true);
            }
        }

        private void OnCurrentMenuItemExtendScreen(MainMenuButton obj)
        {
            if (_dockingManager == null) { return; }
            var doc = GetDocumentContentByCache(obj);
            
            doc.Content = ContentFactory.GetContent(obj);
            if (!doc.IsFloating)
            {
                // Without a button there is no ScreenKey to target, so nothing is shown. The
                // button's screen command sets ScreenKey just before publishing this event.
                if (obj != null)
                {
                    doc.ShowScreen(obj.ScreenKey); 
                }
            }
        }

        protected override void DockingManagerLoaded(object sender, RoutedEventArgs e)
        {
            // _isload is not declared here, so it comes from the base class; it stops the startup
            // layout from being applied twice.
            if (_isload)
            {
                return;
            }

            // A configured layout takes priority. If LayoutOper has a current object that is not a
            // Layout, neither the restore branch nor the default branch runs.
            if (GlobalBinding.Instance.SysConfigOper.LayoutOper != null && GlobalBinding.Instance.SysConfigOper.LayoutOper.CurrentObject != null)
            {
                var layout = GlobalBinding.Instance.SysConfigOper.LayoutOper.CurrentObject as Layout;
                if (layout != null)
                    OnRestoreLayout(layout.LayoutName);
            }
            else if (GlobalBinding.Instance.MainMenuOper.CurrentObject != null)
            {
                OnDefaultLayout();
            }
        }

        /// <summary>
        /// Runs while RestoreLayout reads a layout file. It never inspects e, so whatever content
        /// the file names, it receives the cached document of the currently selected menu button,
        /// or stays unset when no button is selected.
        /// </summary>
        protected override void OnDeserializationCallback(object sender, DeserializationCallbackEventArgs e)
        {
            var mainMenuBt = GlobalBinding.Instance.MainMenuOper.CurrentObject as MainMenuButton;
            if (mainMenuBt != null)
            {
                var doc = GetDocumentContentByCache(mainMenuBt);

                doc.Content = ContentFactory.GetContent(mainMenuBt);

                e.Content = doc;
            }
        }

        protected override void OnSaveLayout(string filename)
        {
            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "ModuleConfigure\\Layout\\"))
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "ModuleConfigure\\Layout\\");
            // For filename "Work", the path is the application base directory followed by
            // ModuleConfigure\Layout\Work.xml. The folder is created first so that saving also
            // works before the folder exists.
            var fn = AppDomain.CurrentDomain.BaseDirectory + "ModuleConfigure\\Layout\\" + filename + ".xml";
            this._dockingManager.SaveLayout(fn);
        }

        protected override void OnRestoreLayout(string filename)
        {
            var fn = AppDomain.CurrentDomain.BaseDirectory + "ModuleConfigure\\Layout\\" + filename + ".xml";
            // A missing file is not an error: restore and remove then do nothing.
            if (File.Exists(fn))
                this._dockingManager.RestoreLayout(fn);
        }
        protected override void OnRemoveLayout(string filename)
        {
            var fn = AppDomain.CurrentDomain.BaseDirectory + "ModuleConfigure\\Layout\\" + filename + ".xml";
            if (File.Exists(fn))
                File.Delete(fn);
        }
        /// <summary>
        /// Builds only the document for the current menu and fills its content; unlike a selection
        /// event, it neither shows nor activates the document.
        /// </summary>
        protected override void OnDefaultLayout()
        {
            MainMenuButton mainMenu = null;

            if (GlobalBinding.Instance.MainMenuOper.CurrentObject is MainMenuButton)
                mainMenu = GlobalBinding.Instance.MainMenuOper.CurrentObject as MainMenuButton;

            if (mainMenu != null)
            {
                var doc = GetDocumentContentByCache(mainMenu);
                
                doc.Content = ContentFactory.GetContent(mainMenu);
            }
        }


        private DocumentContent GetDocumentContentByCache(ControlData data)
        {
            try
            {
                DocumentContent doc = null;
                contentDic.TryGetValue(data, out doc);
                if (doc == null)
                {
                    doc = DocumentOper.ShowNewDocument(data);

                    // The handler is run once by hand because its subscription is only added on
                    // the next line. This way the status bar and CurrentContentChangedEvent report
                    // the new document at once.
                    ContentIsActiveDocumentChanged(doc, null);

                    doc.IsActiveDocumentChanged += new EventHandler(this.ContentIsActiveDocumentChanged);
                    contentDic.Add(data, doc);
                }
                return doc;
            }
            catch (Exception e)
            {
                // Any failure while creating the document is reported through
                // GlobalManager.ThrowException, and null is returned.
                GlobalManager.ThrowException(e);
                return null;
            }
        }

        private void ContentIsActiveDocumentChanged(object sender, EventArgs e)
        {
            DocumentContent doc = ((DocumentContent)sender);
            // CurrentContentChangedEvent carries the document title; MainMenuButton compares it
            // with its ControlName to mark itself selected.
            var info = string.Format("当前位于【{0}】模块", doc.Title);
            GlobalMethod.SetCurrentStatusInfo(new StatusInfo() { Description = info });
            GlobalManager.EventAggreator.GetEvent<CurrentContentChangedEvent>().Publish(doc.Title);
        }

        public void ClearData()
        {
            GlobalManager.EventAggreator.GetEvent<CurrentMenuItemChangedEvent>().Unsubscribe(OnCurrentMenuItemChanged);
            GlobalManager.EventAggreator.GetEvent<CurrentMenuItemExtendWinEvent>().Unsubscribe(OnCurrentMenuItemExtendWin);
            GlobalManager.EventAggreator.GetEvent<CurrentMenuItemExtendScreenEvent>().Unsubscribe(OnCurrentMenuItemExtendScreen);
            // Clearing the static cache affects every operator, not only this one.
            contentDic.Clear();
        }
    }
}
