/*
 * Shows ControlData objects as AvalonDock documents, docked or floating, and tracks each one as a
 * Document in Documents. Each document is also registered in the DockingManager's name scope under
 * its Name with an extra leading underscore. RemoveDocument detaches the content and undoes the
 * tracking and registration. CloseAllDocument closes and removes every tracked document. The
 * DockingManager must be set before any document is shown.
 */
using System.Linq;
using AvalonDock;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 文档操作类
    /// </summary>
    public class DocumentOperator : ControlData
    {
        #region 成员变量
        /// <summary>
        /// Avalon停靠管理器
        /// </summary>
        private DockingManager _dockingManager;
        /// <summary>
        /// 文档集合
        /// </summary>
        private ControlDataCollection _documents;
        #endregion

        #region 属性
        /// <summary>
        /// Avalon停靠管理器
        /// </summary>
        public DockingManager DockingManager
        {
            get { return _dockingManager; }
            set { _dockingManager = value; }
        }
        #endregion

        #region 构造函数
        public DocumentOperator()
        {
            _documents = new ControlDataCollection();
        }
        #endregion

        #region 属性
        /// <summary>
        /// 文档集合
        /// </summary>
        public ControlDataCollection Documents
        {
            get { return _documents; }
            set { _documents = value; NotifyChange(); }
        }
        #endregion

        #region 逻辑方法
        /// <summary>
        /// 显示新的停靠文档窗体
        /// </summary>
        /// <param name="data">关联数据</param>
        /// <returns></returns>
        public DocumentContent ShowNewDocument(ControlData data)
        {
            DocumentContent documentContent;
            documentContent = new DocumentContent();
            if (string.IsNullOrEmpty(data.ControlNameKey))
                documentContent.Title = data.ControlName;
            else
                documentContent.SetResourceReference(ManagedContent.TitleProperty, data.ControlNameKey);
            // The docked path prefixes the name with an underscore and AddDocument adds another,
            // so ControlNameKey "Map" gives Name "_Map", registered as "__Map".
            documentContent.Name = !string.IsNullOrEmpty(data.ControlNameKey) ? "_" + data.ControlNameKey : "_" + data.ControlName;
            documentContent.DataContext = data;
            documentContent.Show(_dockingManager, false);
            AddDocument(documentContent);
            return documentContent;
        }
        /// <summary>
        /// 显示新的停靠文档窗体
        /// </summary>
        /// <param name="data">关联数据</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns></returns>
        public DocumentContent ShowNewDocumentFloating(ControlData data, double width, double height)
        {
            DocumentContent documentContent;
            documentContent = new DocumentContent();
            if (string.IsNullOrEmpty(data.ControlNameKey))
                documentContent.Title = data.ControlName;
            else
                documentContent.SetResourceReference(ManagedContent.TitleProperty, data.ControlNameKey);
            // No prefix here, so the same key gives Name "Map", registered as "_Map"; docked and
            // floating documents for the same data therefore register under different names.
            documentContent.Name = !string.IsNullOrEmpty(data.ControlNameKey) ? data.ControlNameKey : data.ControlName;
            documentContent.DataContext = data;
            documentContent.FloatingWindowSize = new System.Windows.Size(width, height);
            // Passes true where ShowNewDocument passes false, after FloatingWindowSize is set so
            // the size is in place when the document is shown.
            documentContent.Show(_dockingManager,true);
            AddDocument(documentContent);
            return documentContent;
        }
        private void AddDocument(DocumentContent content)
        {
            _documents.Add(new Document(content));
            // The registration name is built the same way as in RemoveDocument; both must match or
            // the later lookup and unregister miss it.
            if (_dockingManager.FindName("_"+content.Name) == null)
                _dockingManager.RegisterName("_" + content.Name, content);
        }
        /// <summary>
        /// 移除标记内容
        /// </summary>
        /// <param name="content"></param>
        public void RemoveDocument(DocumentContent content)
        {
            Document document = null;
            foreach (Document o in _documents)
            {
                // Every entry is compared and the last match wins; an untracked content leaves
                // everything unchanged.
                if (Equals(o.Content, content))
                    document = o;
            }
            if (document != null)
            {
                // Clearing DataContext and Content drops the document's links to its view model
                // and view before it leaves the collection.
                document.Content.DataContext = null;
                document.Content.Content = null;
                _documents.Remove(document);
                if (_dockingManager.FindName("_"+content.Name) != null)
                    _dockingManager.UnregisterName("_" + content.Name);
            }
        }
        /// <summary>
        /// 关闭所有标记内容
        /// </summary>
        public void CloseAllDocument()
        {
            // A copy is iterated because RemoveDocument removes from Documents, which would
            // otherwise change the collection during enumeration.
            var temp = Documents.Cast<Document>().ToList();
            foreach (var docu in temp)
            {
                // Close runs before RemoveDocument, which itself only detaches and untracks the
                // content.
                docu.Content.Close();
                RemoveDocument(docu.Content);
            }
        }
        #endregion
    }

    /// <summary>
    /// Wraps a DocumentContent as ControlData for storage in a ControlDataCollection; Content is
    /// set only by the constructor.
    /// </summary>
    public class Document : ControlData
    {
        public Document(DocumentContent content)
        {
            Content = content;
        }
        public DocumentContent Content { get; private set; }
    }
}
