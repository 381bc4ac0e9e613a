/*
 * Walks the element tree. GetParentElement finds the nearest ancestor of a type (and name) above an
 * element; EqualParentElement tells whether an element is a given one or lies inside it;
 * FindFirstVisualChild finds the first descendant of a type (and name), depth first.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WPFCtl.Common
{
    public static class VisualHelper
    {
        public static T GetParentElement<T>(this DependencyObject obj) where T : DependencyObject
        {
            return GetParentElement<T>(obj, null);
        }

        public static T GetParentElement<T>(this DependencyObject obj, string name) where T : DependencyObject
        {
            for (var parent = GetParent(obj); parent != null; parent = GetParent(parent))
            {
                var found = parent as T;
                if (found != null && (name == null || (parent as FrameworkElement)?.Name == name)) return found;
            }
            return null;
        }

        public static bool EqualParentElement(DependencyObject obj, DependencyObject element)
        {
            if (element == null) return false;
            for (var current = obj; current != null; current = GetParent(current))
            {
                if (current == element) return true;
            }
            return false;
        }

        public static T FindFirstVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            return FindFirstVisualChild<T>(obj, null);
        }

        public static T FindFirstVisualChild<T>(this DependencyObject obj, string name) where T : DependencyObject
        {
            if (!(obj is Visual || obj is Visual3D)) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child is T && (name == null || (child as FrameworkElement)?.Name == name)) return (T)child;
                var found = FindFirstVisualChild<T>(child, name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>The visual parent; a content element (a Run, say) or a popup's root has only a logical one.</summary>
        private static DependencyObject GetParent(DependencyObject obj)
        {
            if (obj == null) return null;
            var parent = (obj is Visual || obj is Visual3D) ? VisualTreeHelper.GetParent(obj) : null;
            return parent ?? LogicalTreeHelper.GetParent(obj);
        }
    }
}
