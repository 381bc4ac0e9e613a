// Stand-in for AvalonDock.DockingManager (a docking UI host): shows its docked contents as tabs and the
// floating ones in windows of their own, keeps the active content and document, and saves and restores
// which contents are open (docked or floating, and the active one) as a small XML file.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;

namespace AvalonDock
{
    public class DockingManager : ContentControl
    {
        private readonly TabControl _tabs = new TabControl();
        private readonly List<ManagedContent> _contents = new List<ManagedContent>();
        private ManagedContent _activeContent;
        private DocumentContent _activeDocument;

        public DockingManager()
        {
            Content = _tabs;
            _tabs.SelectionChanged += (sender, e) =>
            {
                var tab = _tabs.SelectedItem as TabItem;
                if (e.OriginalSource == _tabs && tab != null)
                {
                    ActiveContent = (ManagedContent)tab.Content;
                }
            };
        }

        public event EventHandler<DeserializationCallbackEventArgs> DeserializationCallback;

        public event EventHandler ActiveContentChanged;

        public event EventHandler ActiveDocumentChanged;

        /// <summary>The documents docked in the manager (floating ones are in FloatingWindows).</summary>
        public ReadOnlyCollection<DocumentContent> Documents
        {
            get { return _contents.OfType<DocumentContent>().Where(c => !c.IsFloating).ToList().AsReadOnly(); }
        }

        public DocumentFloatingWindow[] FloatingWindows
        {
            get { return _contents.Where(c => c.IsFloating).Select(c => c.FloatingWindow).ToArray(); }
        }

        public ManagedContent ActiveContent
        {
            get { return _activeContent; }
            set
            {
                if (value != null && value.Tab != null)
                {
                    _tabs.SelectedItem = value.Tab;
                }
                if (value != null && value.FloatingWindow != null)
                {
                    value.FloatingWindow.Activate();
                }
                if (Equals(_activeContent, value))
                {
                    return;
                }
                _activeContent = value;
                if (ActiveContentChanged != null)
                {
                    ActiveContentChanged(this, EventArgs.Empty);
                }
                var document = value as DocumentContent;
                if (value == null || document != null)
                {
                    ActiveDocument = document;
                }
            }
        }

        public DocumentContent ActiveDocument
        {
            get { return _activeDocument; }
            private set
            {
                if (Equals(_activeDocument, value))
                {
                    return;
                }
                var old = _activeDocument;
                _activeDocument = value;
                if (old != null)
                {
                    old.OnIsActiveDocumentChanged();
                }
                if (value != null)
                {
                    value.OnIsActiveDocumentChanged();
                }
                if (ActiveDocumentChanged != null)
                {
                    ActiveDocumentChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Writes which contents are open, in order, whether each floats and which is active.</summary>
        public void SaveLayout(string filename)
        {
            // This stub writes only each content's name, its floating flag and its active flag,
            // while AvalonDock's saved layout also keeps how its panes are arranged and sized.
            new XDocument(new XElement("Layout", _contents.Select(c => new XElement("Content",
                new XAttribute("Name", c.Name),
                new XAttribute("Floating", c.IsFloating),
                new XAttribute("Active", c.IsActiveContent))))).Save(filename);
        }

        /// <summary>
        /// Opens the contents of a saved layout: one already in the manager under its name is reused, any
        /// other is asked of the DeserializationCallback handlers.
        /// </summary>
        public void RestoreLayout(string filename)
        {
            ManagedContent active = null;
            foreach (var item in XDocument.Load(filename).Root.Elements("Content"))
            {
                var name = (string)item.Attribute("Name");
                var content = _contents.FirstOrDefault(c => c.Name == name);
                if (content == null && DeserializationCallback != null)
                {
                    var args = new DeserializationCallbackEventArgs(name);
                    DeserializationCallback(this, args);
                    content = args.Content;
                }
                if (content == null)
                {
                    continue;
                }
                content.Manager = this;
                if ((bool)item.Attribute("Floating"))
                {
                    Float(content, false, null);
                }
                else
                {
                    Dock(content);
                }
                if ((bool)item.Attribute("Active"))
                {
                    active = content;
                }
            }
            if (active != null)
            {
                active.Activate();
            }
        }

        internal void Dock(ManagedContent content)
        {
            CloseWindow(content);
            if (content.Tab == null)
            {
                var title = new TextBlock();
                title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = content });
                var close = new Button { Content = "×", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
                close.Click += (sender, e) => content.Close();
                var header = new StackPanel { Orientation = Orientation.Horizontal };
                header.Children.Add(title);
                header.Children.Add(close);
                content.Tab = new TabItem { Header = header, Content = content };
                _tabs.Items.Add(content.Tab);
            }
            Track(content);
        }

        /// <summary>Shows the content in a window, on the given screen area when one is given.</summary>
        internal void Float(ManagedContent content, bool dockOnClose, Rect? screen)
        {
            if (content.FloatingWindow != null)
            {
                content.FloatingWindow.Activate();
                return;
            }
            RemoveTab(content);
            var window = new DocumentFloatingWindow(content) { Owner = Window.GetWindow(this) };
            if (content.FloatingWindowSize.Width > 0 && content.FloatingWindowSize.Height > 0)
            {
                window.Width = content.FloatingWindowSize.Width;
                window.Height = content.FloatingWindowSize.Height;
            }
            if (screen != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = screen.Value.Left;
                window.Top = screen.Value.Top;
                window.Loaded += (sender, e) => window.WindowState = WindowState.Maximized;
            }
            window.Closing += (sender, e) =>
            {
                if (content.FloatingWindow != window)
                {
                    return;
                }
                content.FloatingWindow = null;
                if (dockOnClose)
                {
                    window.Content = null;
                    Dock(content);
                }
                else if (!content.Close())
                {
                    e.Cancel = true;
                    content.FloatingWindow = window;
                }
            };
            content.FloatingWindow = window;
            Track(content);
            window.Show();
        }

        internal void Remove(ManagedContent content)
        {
            RemoveTab(content);
            CloseWindow(content);
            _contents.Remove(content);
            if (Equals(_activeContent, content))
            {
                var tab = _tabs.SelectedItem as TabItem;
                ActiveContent = tab == null ? null : (ManagedContent)tab.Content;
            }
            if (Equals(_activeDocument, content))
            {
                ActiveDocument = _activeContent as DocumentContent;
            }
        }

        private void Track(ManagedContent content)
        {
            if (!_contents.Contains(content))
            {
                _contents.Add(content);
            }
        }

        private void RemoveTab(ManagedContent content)
        {
            if (content.Tab != null)
            {
                content.Tab.Content = null;
                _tabs.Items.Remove(content.Tab);
                content.Tab = null;
            }
        }

        private void CloseWindow(ManagedContent content)
        {
            var window = content.FloatingWindow;
            if (window != null)
            {
                content.FloatingWindow = null;
                window.Content = null;
                window.Close();
            }
        }
    }
}
