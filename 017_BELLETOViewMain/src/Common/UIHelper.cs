/*
 * Visual-tree lookups used by the views: the nearest ancestor of a type (optionally with a given
 * name), the first descendant of a type, and every descendant of a type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace BELLETO.View.Common
{
    public static class UIHelper
    {
        /// <summary>
        /// 查找指定类型（及名称，空名称不限）的父级元素
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                var element = parent as T;
                if (element != null && (string.IsNullOrEmpty(name) || element.Name == name))
                    return element;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// 查找第一个指定类型的子元素
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                var found = child as T ?? FindVisualChild<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// 查找所有指定类型的子元素
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj, Type typename) where T : FrameworkElement
        {
            var childList = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                var element = child as T;
                if (element != null && element.GetType() == typename)
                    childList.Add(element);
                childList.AddRange(GetChildObjects<T>(child, typename));
            }
            return childList;
        }
    }
}
