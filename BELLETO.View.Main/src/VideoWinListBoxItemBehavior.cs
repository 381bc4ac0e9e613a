/*
 * Makes each video pane item both a drag source and a drop target. A single left press captures
 * the mouse; moving with the button held starts a copy drag that carries the pane's AVideoWin.
 * Drops are sorted by the payload of the first data format. Another pane goes to the operator
 * found up the visual tree; a PTZ entity opens live video in the target pane; a local record opens
 * playback in it. DragOver applies the same tests to set the cursor effect.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Controls;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using BELLETO.Model.ISDK;

namespace BELLETO.View.Main
{
    public class VideoWinListBoxItemBehavior : Behavior<DependencyObject>
    {
        /// <summary>
        /// Default true; when false, a press no longer captures the mouse, so no drag starts from
        /// this item. Drops are still accepted.
        /// </summary>
        public static readonly DependencyProperty IsChangViewProperty = DependencyProperty.Register("IsChangView", typeof(bool), typeof(VideoWinListBoxItemBehavior), new FrameworkPropertyMetadata(true) { BindsTwoWayByDefault = true });

        public bool IsChangView
        {
            get { return (bool)GetValue(IsChangViewProperty); }
            set { SetValue(IsChangViewProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            var c = AssociatedObject as FrameworkElement;
            if (c != null)
            {
                // AllowDrop is needed for DragOver and Drop to be raised on the element.
                c.AllowDrop = true;
                c.MouseLeftButtonDown += ItemMouseLeftButtonDown;
                c.MouseMove += ItemMouseMove;
                c.MouseLeftButtonUp += ItemMouseLeftButtonUp;
                c.DragOver += ControlDragOver;
                c.Drop += ControlDrop;
            }
        }

        protected override void OnDetaching()
        {
            var c = AssociatedObject as FrameworkElement;
            if (c != null)
            {
                c.MouseLeftButtonDown -= ItemMouseLeftButtonDown;
                c.MouseMove -= ItemMouseMove;
                c.MouseLeftButtonUp -= ItemMouseLeftButtonUp;
                c.DragOver -= ControlDragOver;
                c.Drop -= ControlDrop;
            }
            base.OnDetaching();
        }

        private void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsChangView) return;

            var c = sender as FrameworkElement;
            // ClickCount below 2 keeps a double-click from capturing the mouse and starting a
            // drag.
            if (c != null && e.ClickCount < 2) c.CaptureMouse();
        }

        private void ItemMouseMove(object sender, MouseEventArgs e)
        {
            // Without an operator up the tree, nothing is dragged.
            var operation = GetParentAssist();
            if (operation == null) return;
            var c = sender as FrameworkElement;
            if (c != null && (e.LeftButton == MouseButtonState.Pressed) && c.IsMouseCaptured)
            {
                var selVideo = c.DataContext as AVideoWin;
                // No drag starts when the item has no AVideoWin context or when the operator's
                // LayoutCount is 1.
                if (selVideo == null || operation.LayoutCount == 1) return;
                // DoDragDrop blocks until the drag ends; the target's Drop handler runs during
                // that call.
                DragDrop.DoDragDrop(c, selVideo, DragDropEffects.Copy);
            }
        }

        private void ItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var c = sender as FrameworkElement;
            if (c != null && c.IsMouseCaptured)
            {
                c.ReleaseMouseCapture();
            }
        }

        //// ------ DragDrop ------
        private void ControlDrop(object sender, DragEventArgs e)
        {
            // Only the first format the data object reports is read, and its payload decides which
            // case applies.
            var dragVideo = e.Data.GetData(e.Data.GetFormats()[0]) as AVideoWin;
            if (dragVideo != null)
            {
                // Pane-to-pane drops are passed to the operator's VideoControlDrag, together with
                // the target element and the drag arguments.
                var operation = (ExVideoWinOperator)GetParentAssist();
                operation.VideoControlDrag(sender, dragVideo, e);
            }
            else
            {
                var c = sender as FrameworkElement;
                if (c != null)
                {
                    var targetWin = c.DataContext as AVideoWin;
                    var dragEntity = e.Data.GetData(e.Data.GetFormats()[0]) as Entity;
                    // 实时图像拖放
                    if (dragEntity != null && dragEntity.EntityType == EntityTypes.Encoder)
                    {
                        // Live video opens only when the target has an AVideoWin context; Move is
                        // reported either way.
                        if (targetWin != null) dragEntity.RTEncoderCtrl.OpenRealTimeVideo(targetWin);
                        e.Effects = DragDropEffects.Move;
                    }
                    else
                    {//历史录像拖放
                        var dragLocalRecord = e.Data.GetData(e.Data.GetFormats()[0]) as LocalRecord;

                        if (dragLocalRecord != null)
                        {
                            // Any LocalRecord payload opens playback in the target pane's window
                            // and reports Move.
                            dragLocalRecord.RecordCtrl.OpenPlaybackVideo(targetWin);
                            e.Effects = DragDropEffects.Move;
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void ControlDragOver(object sender, DragEventArgs e)
        {
            // Starts as None, so unsupported payloads show the no-drop cursor.
            e.Effects = DragDropEffects.None;
            var c = sender as FrameworkElement;
            if (c != null)
            {
                var dragVideo = e.Data.GetData(e.Data.GetFormats()[0]) as AVideoWin;
                // Dragging a pane over itself skips the All effect and falls through to the entity
                // and record checks.
                var targetWin = c.DataContext as VideoWin;
                // 图像交换
                if (dragVideo != null && dragVideo != targetWin) e.Effects = DragDropEffects.All;
                else
                {
                    var dragEntity = e.Data.GetData(e.Data.GetFormats()[0]) as Entity;
                    // 实时图像拖放
                    if (dragEntity != null && dragEntity.EntityType == EntityTypes.Encoder)
                        e.Effects = DragDropEffects.Move;
                    else
                    {//历史录像拖放
                        var dragLocalRecord = e.Data.GetData(e.Data.GetFormats()[0]) as LocalRecord;
                        if (dragLocalRecord != null)
                            e.Effects = DragDropEffects.Move;
                    }
                }

            }
            // Marking the event handled keeps outer drop targets from overriding the effect chosen
            // here.
            e.Handled = true;
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time until a parent is an ItemsControl, then
        /// returns that control's DataContext as a VideoWinOperator. Returns null when no
        /// ItemsControl is found or its context is another type.
        /// </summary>
        private VideoWinOperator GetParentAssist()
        {
            var container = AssociatedObject as FrameworkElement;
            ItemsControl items = null;

            while (items == null && container != null)
            {
                items = VisualTreeHelper.GetParent(container) as ItemsControl;
                container = (FrameworkElement)VisualTreeHelper.GetParent(container);
            }
            if (items != null)
            {
                return items.DataContext as VideoWinOperator;
            }
            return null;
        }
    }

}
