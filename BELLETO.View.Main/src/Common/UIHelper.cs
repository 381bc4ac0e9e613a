/*
 * Visual-tree lookups used by the views: the nearest ancestor of a type (optionally with a given
 * name) and the first descendant of a type, through WPFCtl.Common's VisualHelper, and every
 * descendant of a type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WPFCtl.Common;

namespace BELLETO.View.Common
{
    public static class UIHelper
    {
        /// <summary>
        /// 查找指定类型（及名称，空名称不限）的父级元素
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            return VisualHelper.GetParentElement<T>(obj, string.IsNullOrEmpty(name) ? null : name);
        }

        /// <summary>
        /// 查找第一个指定类型的子元素
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            return VisualHelper.FindFirstVisualChild<T>(obj);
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
