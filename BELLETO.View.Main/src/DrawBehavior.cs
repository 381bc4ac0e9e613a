/*
 * Turns left-button drags on the attached element into overlay drawing commands. A press records
 * the start point and marks the overlay's video window selected. The first move captures the
 * mouse, then either hands the drag to a DrawAdorner on the element's adorner layer or keeps
 * tracking it here, sending each point through DrawingCommand. The release reports the final pair
 * through DrawComplatedCommand, and so does the adorner's own release. _oldPoint is the shared
 * start point; OnDrawComplated clears it, so a pair is completed at most once per press.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Interactivity;
using BELLETO.ViewModel.Base;
using BELLETO.ViewModel.Main;
using BELLETO.Model.ISDK;

namespace BELLETO.View.Main
{
    public class DrawBehavior : Behavior<DependencyObject>
    {
        public bool IsControlBorder
        {
            get { return (bool)GetValue(IsControlBorderProperty); }
            set { SetValue(IsControlBorderProperty, value); }
        }

        public bool IsDraw
        {
            get { return (bool)GetValue(IsDrawProperty); }
            set { SetValue(IsDrawProperty, value); }
        }
        
        public bool IsShowAdorner
        {
            get { return (bool)GetValue(IsShowAdornerProperty); }
            set { SetValue(IsShowAdornerProperty, value); }
        }

        public OSDTypes DrawMode
        {
            get { return (OSDTypes)GetValue(DrawModeProperty); }
            set { SetValue(DrawModeProperty, value); }
        }

        public ICommand DrawingCommand
        {
            get { return (ICommand)GetValue(DrawingCommandProperty); }
            set { SetValue(DrawingCommandProperty, value); }
        }

        public ICommand DrawComplatedCommand
        {
            get { return (ICommand)GetValue(DrawComplatedCommandProperty); }
            set { SetValue(DrawComplatedCommandProperty, value); }
        }

        /// <summary>
        /// When true, end points are clamped to the element's bounds, both here and in the adorner.
        /// </summary>
        public static readonly DependencyProperty IsControlBorderProperty = DependencyProperty.Register("IsControlBorder", typeof(bool), typeof(DrawBehavior), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Default true; when false, presses are ignored and no drawing starts.
        /// </summary>
        public static readonly DependencyProperty IsDrawProperty = DependencyProperty.Register("IsDraw", typeof(bool), typeof(DrawBehavior), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Default true: the drag is drawn by a DrawAdorner. When false, this behavior tracks the
        /// points itself.
        /// </summary>
        public static readonly DependencyProperty IsShowAdornerProperty = DependencyProperty.Register("IsShowAdorner", typeof(bool), typeof(DrawBehavior), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// The default OSD_NULL disables drawing: a press in this mode returns before recording a
        /// start point.
        /// </summary>
        public static readonly DependencyProperty DrawModeProperty = DependencyProperty.Register("DrawMode", typeof(OSDTypes), typeof(DrawBehavior), new FrameworkPropertyMetadata( OSDTypes.None ));
        /// <summary>
        /// Both commands receive a DrawPoints built from the start point and either the current
        /// point or the final point.
        /// </summary>
        public static readonly DependencyProperty DrawingCommandProperty = DependencyProperty.Register("DrawingCommand", typeof(ICommand), typeof(DrawBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty DrawComplatedCommandProperty = DependencyProperty.Register("DrawComplatedCommand", typeof(ICommand), typeof(DrawBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
       
        private FrameworkElement _attachElement;
        /// <summary>
        /// Set by a press so that only the first following move captures the mouse.
        /// </summary>
        private bool _ismouseDown;
        /// <summary>
        /// Start of the current drag; null when no drag is in progress or after completion was
        /// reported.
        /// </summary>
        private Point? _oldPoint;
        /// <summary>
        /// Last point tracked without the adorner; the release reports it.
        /// </summary>
        private Point _newPoint;

        protected override void OnAttached()
        {
            base.OnAttached();
            _attachElement = AssociatedObject as FrameworkElement;
            if (_attachElement != null)
            {
                _attachElement.PreviewMouseLeftButtonDown += ElementPreviewMouseLeftButtonDown;
                _attachElement.PreviewMouseMove += ElementPreviewMouseMove;
                _attachElement.PreviewMouseLeftButtonUp += AttachElementPreviewMouseLeftButtonUp;
            }
        }

        protected override void OnDetaching()
        {
            _attachElement.PreviewMouseLeftButtonDown -= ElementPreviewMouseLeftButtonDown;
            _attachElement.PreviewMouseMove -= ElementPreviewMouseMove;
            _attachElement.PreviewMouseLeftButtonUp -= AttachElementPreviewMouseLeftButtonUp;
            base.OnDetaching();
        }

        private void ElementPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsDraw || DrawMode == OSDTypes.None) return;
            _oldPoint = e.GetPosition(_attachElement);
            _ismouseDown = true;

            // Pressing on an overlay marks its related video window selected if it is not already.
            var osd = _attachElement.DataContext as OSD;
            if (osd != null && osd.RelationVideoWin.IsSelected == false)
            {
                osd.RelationVideoWin.IsSelected = true;
            }
            // Marking the press handled stops the routed mouse-down from tunnelling further and
            // from bubbling back up.
            e.Handled = true;
        }

        private void ElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Capture is taken on the first move after a press, not on the press itself. The flag
            // is cleared so capture happens only once.
            if (_ismouseDown)
            {
                _attachElement.CaptureMouse();
                _ismouseDown = false;
            }

            if (_attachElement.IsMouseCaptured && _oldPoint.HasValue)
            {
                if (IsShowAdorner)
                {
                    // Capture is dropped at once, so this branch runs for only one move. The new
                    // adorner takes capture in its own move handler and carries the rest of the
                    // drag.
                    _attachElement.ReleaseMouseCapture();
                    var layer = AdornerLayer.GetAdornerLayer(_attachElement);
                    if (layer != null)
                    {
                        var da = new DrawAdorner(_attachElement, _oldPoint, IsControlBorder, DrawMode);
                        da.DrawingEvent += OnDrawing;
                        da.DrawComplatedEvent += OnDrawComplated;
                        layer.Add(da);
                    }
                }
                else
                {
                    _newPoint = e.GetPosition(_attachElement);
                    // Example: with ActualWidth 200, X 250 becomes 200 and X -5 becomes 0. Y is
                    // clamped against ActualHeight the same way.
                    if (IsControlBorder)
                    {
                        var frame = _attachElement;
                        if (_newPoint.X < 0) _newPoint.X = 0;
                        else if (_newPoint.X > frame.ActualWidth) _newPoint.X = frame.ActualWidth;

                        if (_newPoint.Y < 0) _newPoint.Y = 0;
                        else if (_newPoint.Y > frame.ActualHeight) _newPoint.Y = frame.ActualHeight;
                    }
                    OnDrawing(_newPoint);
                }
                e.Handled = true;
            }
        }

        private void AttachElementPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Capture still held means the non-adorner path tracked the drag. The last tracked
            // point completes it, which also clears _oldPoint.
            if (_attachElement.IsMouseCaptured)
            {
                _attachElement.ReleaseMouseCapture();
                OnDrawComplated(_newPoint);
            }
            // A new adorner is added and at once removed by OnButtonClick, which reports _oldPoint
            // as both ends. For a click with no drag this yields a zero-size DrawPoints at the
            // press point. If completion was already reported, _oldPoint is null and nothing is
            // sent.
            var layer = AdornerLayer.GetAdornerLayer(_attachElement);
            if (layer != null)
            {
                var da = new DrawAdorner(_attachElement, _oldPoint, IsControlBorder, DrawMode);
                da.DrawComplatedEvent += OnDrawComplated;
                layer.Add(da);
                da.OnButtonClick(_oldPoint);
            }
            // Reset so the next press starts clean even if no completion was reported.
            _oldPoint = null;
            _ismouseDown = false;
        }

        /// <summary>
        /// The argument is a boxed Point; a null argument or a missing start point sends nothing.
        /// </summary>
        private void OnDrawing(object obj)
        {
            if (_oldPoint.HasValue && obj != null)
            {
                Point point = (Point)obj;
                var arg = new DrawPoints(_oldPoint.Value, point);
                if (DrawingCommand != null) DrawingCommand.Execute(arg);
            }
        }

        /// <summary>
        /// Clearing _oldPoint after executing makes any later completion for the same press do
        /// nothing, such as the one from the release handler. A null end point, which the adorner
        /// sends when released without moving, is ignored and leaves _oldPoint set.
        /// </summary>
        private void OnDrawComplated(object obj)
        {
            if (_oldPoint.HasValue && obj != null)
            {
                Point point = (Point)obj;
                var arg = new DrawPoints(_oldPoint.Value, point);
                if (DrawComplatedCommand != null) DrawComplatedCommand.Execute(arg);
                _oldPoint = null;
            }
        }
    }
}
