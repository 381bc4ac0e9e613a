/*
 * Provides two attached ICommand properties that turn mouse movement on an element into repeated
 * command calls while that element holds mouse capture. With MouseDragCommand, the element
 * captures the mouse on a single left press. The command then runs, with the element as its
 * parameter, on every move until a mouse button goes up. DelayMouseDragCommand only marks the
 * press in the element's Tag and captures on the first move after it. Both variants use Tag as a
 * bool flag and overwrite whatever Tag held when a command is attached or removed.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public class MouseDragAttachHelper
    {
        /// <summary>
        /// Setting a non-null command hooks the immediate drag handlers, and setting null unhooks
        /// them. Swapping one command for another keeps the handlers, and the move handler reads
        /// the current command each time.
        /// </summary>
        public static DependencyProperty MouseDragCommandProperty =
           DependencyProperty.RegisterAttached("MouseDragCommand", typeof(ICommand), typeof(MouseDragAttachHelper),
           new FrameworkPropertyMetadata(null, SetMouseDrag));

        public static void SetMouseDragCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(MouseDragCommandProperty, value);
        }

        public static ICommand GetMouseDragCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(MouseDragCommandProperty);
        }

        /// <summary>
        /// Only a null-to-command or command-to-null change touches the handlers, so they are never
        /// added twice. Removal works with new delegates because delegates to the same static
        /// method compare equal.
        /// </summary>
        private static void SetMouseDrag(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = target as FrameworkElement;
            if (element != null)
            {
                if ((e.NewValue != null) && (e.OldValue == null))
                {
                    element.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ElementPreviewMouseLeftButtonDown);
                    element.PreviewMouseMove += new MouseEventHandler(ElementPreviewMouseMove);
                    element.PreviewMouseUp += new MouseButtonEventHandler(ElementPreviewMouseUp);
                }
                else if ((e.NewValue == null) && (e.OldValue != null))
                {
                    element.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(ElementPreviewMouseLeftButtonDown);
                    element.PreviewMouseMove -= new MouseEventHandler(ElementPreviewMouseMove);
                    element.PreviewMouseUp -= new MouseButtonEventHandler(ElementPreviewMouseUp);
                }
                // Tag is reset to false on every change, including non-null to non-null, so any
                // other value stored in Tag is lost.
                element.Tag = false;
            }
        }
        
        /// <summary>
        /// The ClickCount check keeps the second press of a double click from starting capture.
        /// Capture lets the element keep receiving move and up events after the pointer leaves its
        /// bounds.
        /// </summary>
        private static void ElementPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            if (element != null  && e.ClickCount < 2)
            {
                element.CaptureMouse();
            }
        }

        /// <summary>
        /// The command runs on every captured move, not once per drag, so it must tolerate repeated
        /// calls. GetValue returns this element's command, which is non-null while these handlers
        /// are attached.
        /// </summary>
        private static void ElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement fileElement = (FrameworkElement)sender;

            IInputElement source = fileElement.InputHitTest(Mouse.GetPosition(fileElement));
            //是否拖动文件
            if (fileElement.IsMouseCaptured)
            {
                ICommand command = (ICommand)fileElement.GetValue(MouseDragCommandProperty);
                command.Execute(sender);
            }
        }


        /// <summary>
        /// Capture ends on the release of any button, not only the left one, which closes the drag
        /// started in the left-press handler.
        /// </summary>
        private static void ElementPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            if (element != null && element.IsMouseCaptured)
            {
                element.ReleaseMouseCapture();
            }
        }

        #region 延时拖动
        /// <summary>
        /// In the delayed variant, capture starts at the first move after a single left press
        /// rather than at the press itself.
        /// </summary>
        public static DependencyProperty DelayMouseDragCommandProperty =
           DependencyProperty.RegisterAttached("DelayMouseDragCommand", typeof(ICommand), typeof(MouseDragAttachHelper),
           new FrameworkPropertyMetadata(null, SetDelayMouseDrag));

        public static void SetDelayMouseDragCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(DelayMouseDragCommandProperty, value);
        }

        public static ICommand GetDelayMouseDragCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(DelayMouseDragCommandProperty);
        }

        /// <summary>
        /// Uses the same attach and detach rule as SetMouseDrag but hooks the delayed handlers. Tag
        /// starts false so the first move sees no stale press flag.
        /// </summary>
        private static void SetDelayMouseDrag(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = target as FrameworkElement;
            if (element != null)
            {
                if ((e.NewValue != null) && (e.OldValue == null))
                {
                    element.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DelayElementPreviewMouseLeftButtonDown);
                    element.PreviewMouseMove += new MouseEventHandler(DelayElementPreviewMouseMove);
                    element.PreviewMouseUp += new MouseButtonEventHandler(DelayElementPreviewMouseUp);
                    element.Tag = false;
                }
                else if ((e.NewValue == null) && (e.OldValue != null))
                {
                    element.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(DelayElementPreviewMouseLeftButtonDown);
                    element.PreviewMouseMove -= new MouseEventHandler(DelayElementPreviewMouseMove);
                    element.PreviewMouseUp -= new MouseButtonEventHandler(DelayElementPreviewMouseUp);
                }
                element.Tag = false;
            }
        }

        /// <summary>
        /// Only records the press in Tag and leaves capture to the move handler. Presses with
        /// ClickCount of 2 or more leave the flag untouched.
        /// </summary>
        private static void DelayElementPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            if (element != null && e.ClickCount < 2)
            {
                element.Tag = true;
            }
        }



        /// <summary>
        /// Tag must hold a bool here, as set when the command was attached, or the cast below
        /// fails.
        /// </summary>
        private static void DelayElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            IInputElement source = element.InputHitTest(Mouse.GetPosition(element));

            //是否拖动文件
            if ((bool)element.Tag)
            {
                // This is the first move after a press. Trace: the press sets Tag true, move 1
                // captures, clears Tag and runs the command, and moves 2 to n only run the
                // command.
                element.CaptureMouse();
                element.Tag = false;
            }

            // As in the immediate variant, the command runs on each captured move with the element
            // as its parameter.
            if (element.IsMouseCaptured)
            {
                ICommand command = (ICommand)element.GetValue(DelayMouseDragCommandProperty);
                command.Execute(sender);
            }
        }

        /// <summary>
        /// Any leftover press flag is cleared, and capture is released if this element holds
        /// it.
        /// </summary>
        private static void DelayElementPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            if (element != null && (bool)element.Tag)
                element.Tag = false;
            if (element != null && element.IsMouseCaptured)
            {
                element.ReleaseMouseCapture();
            }
        } 
        #endregion
    }
}
