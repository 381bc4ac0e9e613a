// Stand-in for AvalonDock's contents (ManagedContent, DocumentContent, DockableContent) and its floating
// window: a titled content control that its DockingManager shows as a tab or in a window of its own.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    public abstract class ManagedContent : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ManagedContent));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>Size of the window the content gets when it floats.</summary>
        public Size FloatingWindowSize { get; set; }

        public bool IsActiveContent
        {
            get { return Manager != null && Equals(Manager.ActiveContent, this); }
        }

        public bool IsFloating
        {
            get { return FloatingWindow != null; }
        }

        public event EventHandler<CancelEventArgs> Closing;

        public event EventHandler Closed;

        internal DockingManager Manager { get; set; }

        /// <summary>The tab that shows the content while it is docked.</summary>
        internal TabItem Tab { get; set; }

        /// <summary>The window that shows the content while it floats.</summary>
        internal DocumentFloatingWindow FloatingWindow { get; set; }

        /// <summary>Docks the content in its manager.</summary>
        public void Show()
        {
            Manager.Dock(this);
        }

        public void Activate()
        {
            Manager.ActiveContent = this;
        }

        /// <summary>Asks the Closing handlers, then takes the content out of its manager.</summary>
        public bool Close()
        {
            var args = new CancelEventArgs();
            if (Closing != null)
            {
                Closing(this, args);
            }
            if (args.Cancel)
            {
                return false;
            }
            if (Manager != null)
            {
                Manager.Remove(this);
            }
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
            return true;
        }
    }

    public class DocumentContent : ManagedContent
    {
        public event EventHandler IsActiveDocumentChanged;

        public void Show(DockingManager manager, bool showAsFloatingWindow)
        {
            Manager = manager;
            if (showAsFloatingWindow)
            {
                manager.Float(this, false, null);
            }
            else
            {
                manager.Dock(this);
            }
        }

        /// <summary>Shows the document in a window of its own; closing that window docks it again when dockOnClose is set.</summary>
        public void ShowReturn(bool dockOnClose)
        {
            Manager.Float(this, dockOnClose, null);
        }

        /// <summary>Shows the document in a window filling the screen whose device name is screenKey.</summary>
        public void ShowScreen(string screenKey)
        {
            var screen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => s.DeviceName == screenKey);
            Manager.Float(this, true, screen == null ? (Rect?)null
                : new Rect(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height));
        }

        internal void OnIsActiveDocumentChanged()
        {
            if (IsActiveDocumentChanged != null)
            {
                IsActiveDocumentChanged(this, EventArgs.Empty);
            }
        }
    }

    public class DockableContent : ManagedContent
    {
        public void Show(DockingManager manager)
        {
            Manager = manager;
            manager.Dock(this);
        }

        public void ShowAsFloatingWindow(DockingManager manager, bool dockableWindow)
        {
            Manager = manager;
            manager.Float(this, dockableWindow, null);
        }
    }

    /// <summary>The window a floating content is shown in.</summary>
    public class DocumentFloatingWindow : Window
    {
        internal DocumentFloatingWindow(ManagedContent content)
        {
            Content = content;
            SetBinding(TitleProperty, new System.Windows.Data.Binding("Title") { Source = content });
        }
    }

    public class DeserializationCallbackEventArgs : EventArgs
    {
        public DeserializationCallbackEventArgs(string name)
        {
            Name = name;
        }

        /// <summary>The name of the content the saved layout holds.</summary>
        public string Name { get; private set; }

        /// <summary>Set by the handler: the content to show under that name.</summary>
        public ManagedContent Content { get; set; }
    }
}
