/*
 * Turns left-button drags on the attached element into rectangles handed to commands and an event.
 * Mouse down records the start point and captures the mouse when IsDraw is true and DrawMode is
 * not None. The first move then either hands the drag to a DrawAdorner, whose moves and release
 * call back into OnDrawing and OnDrawComplated, or, when IsShowAdorner is false, keeps tracking
 * here and reports each clamped position itself. Both paths build a Rect from the start point and
 * the current point, execute DrawingCommand while dragging and DrawComplatedCommand plus
 * DrawCompleted on release, then clear the start point.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace WPFCtl.Complex
{
    /// <summary>
    /// 绘制行为
    /// </summary>
    public class TimeLineDrawBehavior : Behavior<DependencyObject>
    {
        /// <summary>
        /// isControlBorder
        /// </summary>
        public static readonly DependencyProperty IsControlBorderProperty = DependencyProperty.Register(
            "IsControlBorder",
            typeof(bool),
            typeof(TimeLineDrawBehavior),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
        );

        /// <summary>
        /// 是否绑定在控件上
        /// </summary>
        public bool IsControlBorder
        {
            get { return (bool)GetValue(IsControlBorderProperty); }
            set { SetValue(IsControlBorderProperty, value); }
        }

        /// <summary>
        /// isDraw
        /// </summary>
        public static readonly DependencyProperty IsDrawProperty = DependencyProperty.Register(
            "IsDraw",
            typeof(bool),
            typeof(TimeLineDrawBehavior),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
        );

        /// <summary>
        /// 是否允许绘制
        /// </summary>
        public bool IsDraw
        {
            // Defaults to true, so drawing is allowed until it is turned off.
            get { return (bool)GetValue(IsDrawProperty); }
            set { SetValue(IsDrawProperty, value); }
        }

        /// <summary>
        /// isShowAdorner
        /// </summary>
        public static readonly DependencyProperty IsShowAdornerProperty = DependencyProperty.Register(
            "IsShowAdorner",
            typeof(bool),
            typeof(TimeLineDrawBehavior),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 是否显示adorner
        /// </summary>
        public bool IsShowAdorner
        {
            // Defaults to true, so the adorner path is taken unless this is set to false.
            get { return (bool)GetValue(IsShowAdornerProperty); }
            set { SetValue(IsShowAdornerProperty, value); }
        }

        /// <summary>
        /// DrawMode
        /// </summary>
        public static readonly DependencyProperty DrawModeProperty = DependencyProperty.Register(
            "DrawMode",
            typeof(DrawModes),
            typeof(TimeLineDrawBehavior),
            new FrameworkPropertyMetadata(DrawModes.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
        );

        /// <summary>
        /// 绘制类型
        /// </summary>
        public DrawModes DrawMode
        {
            // Defaults to None, which makes mouse down ignore the press, so a mode must be set
            // before anything is drawn.
            get { return (DrawModes)GetValue(DrawModeProperty); }
            set { SetValue(DrawModeProperty, value); }
        }

        /// <summary>
        /// 绘制中Command
        /// </summary>
        public static readonly DependencyProperty DrawingCommandProperty = DependencyProperty.Register(
            "DrawingCommand",
            typeof(ICommand),
            typeof(TimeLineDrawBehavior),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 绘制中Command
        /// </summary>
        public ICommand DrawingCommand
        {
            get { return (ICommand)GetValue(DrawingCommandProperty); }
            set { SetValue(DrawingCommandProperty, value); }
        }

        /// <summary>
        /// 绘制完成Command
        /// </summary>
        public static readonly DependencyProperty DrawComplatedCommandProperty = DependencyProperty.Register(
            "DrawComplatedCommand",
            typeof(ICommand),
            typeof(TimeLineDrawBehavior),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 绘制完成Command
        /// </summary>
        public ICommand DrawComplatedCommand
        {
            get { return (ICommand)GetValue(DrawComplatedCommandProperty); }
            set { SetValue(DrawComplatedCommandProperty, value); }
        }

        /// <summary>
        /// Null when the behavior is attached to something that is not a FrameworkElement; no
        /// handlers are registered then.
        /// </summary>
        private FrameworkElement _attachElement;
        /// <summary>
        /// 绑定属性时注册事件
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
          
            _attachElement = AssociatedObject as FrameworkElement;//将依附对象的容器取得

            if (_attachElement is not null)
            {
                // Preview events tunnel from the root, so these handlers run before those of child
                // elements inside the attached element.
                _attachElement.PreviewMouseLeftButtonDown += ElementPreviewMouseLeftButtonDown;
                _attachElement.PreviewMouseMove += ElementPreviewMouseMove;
                _attachElement.PreviewMouseLeftButtonUp += AttachElementPreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// 解绑属性时取消注册事件
        /// </summary>
        protected override void OnDetaching()
        {
            _attachElement.PreviewMouseLeftButtonDown -= ElementPreviewMouseLeftButtonDown;
            _attachElement.PreviewMouseMove -= ElementPreviewMouseMove;
            _attachElement.PreviewMouseLeftButtonUp -= AttachElementPreviewMouseLeftButtonUp;
            base.OnDetaching();
        }

        /// <summary>
        /// Raised only on completion, after DrawComplatedCommand, with the start and end points
        /// rather than a Rect.
        /// </summary>
        public event DrawCompletedHandler DrawCompleted;

        /// <summary>
        /// Start of the current drag; it is null between drags, and both callbacks do nothing while
        /// it is null.
        /// </summary>
        private Point? _oldPoint;
        /// <summary>
        /// Last clamped position in the non-adorner path. It is reset to the start point on mouse
        /// down, so a click without movement completes with a zero-size rect.
        /// </summary>
        private Point _newPoint;

        void ElementPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsDraw)
                return;
            if (DrawMode == DrawModes.None) return;
            _oldPoint = e.GetPosition(_attachElement);
            _newPoint = _oldPoint.Value;
            _attachElement.CaptureMouse();
            // Marking the press handled stops it from reaching children and any bubbling
            // MouseLeftButtonDown handlers that do not ask for handled events.
            e.Handled = true;
        }

        void ElementPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Capture marks an active drag here. Once the adorner takes over, capture is released,
            // so later moves skip this block and the adorner handles them.
            if (_attachElement.IsMouseCaptured && _oldPoint.HasValue)
            {
                if (IsShowAdorner)//IsShowAdorner=True 用块形式显示
                {
                    // Capture is released before the adorner is added so mouse input can reach the
                    // adorner, which sits above the element and captures the mouse on its own
                    // moves.
                    _attachElement.ReleaseMouseCapture();
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(_attachElement);
                    // Without an adorner layer no adorner is added, and because capture is already
                    // released the drag is dropped.
                    if (adornerLayer is not null)
                    {
                        DrawAdorner adorner = new DrawAdorner(_attachElement, _oldPoint, IsControlBorder, DrawMode);
                        adorner.DrawingEvent += OnDrawing;
                        adorner.DrawComplatedEvent += OnDrawComplated;
                        adornerLayer.Add(adorner);
                    }
                }
                else//IsShowAdorner=False 用绘制方式显示
                {
                    // The position is relative to the attached element and can be negative or
                    // beyond its size while the mouse is captured.
                    _newPoint = e.GetPosition(_attachElement);
                    // Example: on an element 300 by 50, the point (320, -5) is clamped to (300,
                    // 0).
                    if (IsControlBorder)
                    {
                        var temp = _attachElement;
                        if (_newPoint.X < 0)
                            _newPoint.X = 0;
                        else if (_newPoint.X > temp.ActualWidth)
                            _newPoint.X = temp.ActualWidth;
                        if (_newPoint.Y < 0)
                            _newPoint.Y = 0;
                        else if (_newPoint.Y > temp.ActualHeight)
                            _newPoint.Y = temp.ActualHeight;
                    }
                    OnDrawing(_newPoint);//开始绘制
                }
                e.Handled = true;
            }
        }

        void AttachElementPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only the non-adorner path still holds capture at release; in the adorner path the
            // adorner reports completion instead.
            if (_attachElement.IsMouseCaptured)
            {
                _attachElement.ReleaseMouseCapture();
                OnDrawComplated(_newPoint);
                // Leaving the release unhandled lets other handlers on the route still see it.
                e.Handled = false;
            }
        }

        private void OnDrawing(object obj)
        {
            if (_oldPoint.HasValue)
            {
                // The adorner reports a null end point when no move happened, and then no rect is
                // built.
                if (obj is null)
                    return;
                Point p = (Point)obj;

                // Rect orders the corners itself, so a drag from (80,20) to (30,60) gives X 30, Y
                // 20, width 50 and height 40.
                Rect rect = new Rect(_oldPoint.Value, p);//绘制的时候返回的Rect
                if (DrawingCommand is not null)
                    DrawingCommand.Execute(rect);
            }
        }

        private void OnDrawComplated(object obj)
        {
            if (_oldPoint.HasValue)
            {
                if (obj is null)
                    return;
                Point p = (Point)obj;

                Rect rect = new Rect(_oldPoint.Value, p);//绘制的时候返回的Rect
                if (DrawComplatedCommand is not null)
                    DrawComplatedCommand.Execute(rect);
                if (DrawCompleted is not null)
                {
                    DrawCompleted(this, new DrawCompletedArgs(_oldPoint.Value, p));
                }
                // Clearing the start ends the drag, and later callbacks and moves do nothing until
                // the next mouse down sets it again.
                _oldPoint = null;
            }
        }
    }
}
