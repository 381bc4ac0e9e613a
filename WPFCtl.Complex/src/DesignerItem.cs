/*
 * Defines a content control with three on/off switches for moving, resizing and rotating, each a
 * dependency property that defaults to true. It registers its own default style key, so its look
 * comes from the theme style keyed to this type. It declares a resize decorator, a rotate
 * decorator and a move thumb as template parts. The class itself only stores the switches and
 * doesn't act on them.
 */
using System.Windows;
using System.Windows.Controls;
using WPFCtl.Common;
using WPFCtl.Simple;

namespace WPFCtl.Complex
{
    /// <summary>
    /// 设计器子面板
    /// </summary>
    [TemplatePart(Name = "PART_ResizeDecorator", Type = typeof(Control))]
    [TemplatePart(Name = "PART_RotateDecorator", Type = typeof(Control))]
    [TemplatePart(Name = "PART_MoveThumb", Type = typeof(MoveThumb))]
    public class DesignerItem : ContentControl
    {
        /// <summary>
        /// 是否移动操作
        /// </summary>
        public static readonly DependencyProperty IsMoveProperty;

        /// <summary>
        /// 是否缩放操作
        /// </summary>
        public static readonly DependencyProperty IsResizeProperty;

        /// <summary>
        /// 是否旋转操作
        /// </summary>
        public static readonly DependencyProperty IsRotateProperty;


        static DesignerItem()
        {
            // The flags use plain PropertyMetadata, so they don't trigger layout or inherit down
            // the tree. Each item can set them through styles or bindings.
            IsMoveProperty = DependencyProperty.Register("IsMove", typeof (bool), typeof (DesignerItem),
                new PropertyMetadata(true));
            IsResizeProperty = DependencyProperty.Register("IsResize", typeof (bool), typeof (DesignerItem),
                new PropertyMetadata(true));
            IsRotateProperty = DependencyProperty.Register("IsRotate", typeof (bool), typeof (DesignerItem),
                new PropertyMetadata(true));
            DefaultStyleKeyProperty.OverrideMetadata(typeof (DesignerItem),
                new FrameworkPropertyMetadata(typeof (DesignerItem)));
        }

        /// <summary>
        /// 是否移动操作
        /// </summary>
        public bool IsMove
        {
            // Bindings and styles write the dependency property directly and bypass this wrapper,
            // so no logic belongs in it.
            get { return (bool) GetValue(IsMoveProperty); }
            set { SetValue(IsMoveProperty, value); }
        }

        /// <summary>
        /// 是否缩放操作
        /// </summary>
        public bool IsResize
        {
            get { return (bool) GetValue(IsResizeProperty); }
            set { SetValue(IsResizeProperty, value); }
        }

        /// <summary>
        /// 是否旋转操作
        /// </summary>
        public bool IsRotate
        {
            get { return (bool) GetValue(IsRotateProperty); }
            set { SetValue(IsRotateProperty, value); }
        }
    }
}
