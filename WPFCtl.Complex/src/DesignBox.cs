/*
 * Hosts designer items as a multi-select list that creates a DesignBoxItem container for each data
 * item and lays the containers out on a canvas inside its items panel. Once the box has loaded, a
 * handler finds that canvas and sizes it to the box. Later render-size changes clip the canvas to
 * the box and only ever enlarge it. The items read MoveDistrictMode directly and IsEditable
 * through reflection, and an item calls DeselectAll before it takes a plain click as the only
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFCtl.Common;
using WPFCtl.Simple;

namespace WPFCtl.Complex
{
    /// <summary>
    /// 设计器面板
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(DesignBoxItem))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_Content", Type = typeof(Grid))]
    public class DesignBox : ListBox
    {
        /// <summary>
        /// Defaults to true. DesignerMoveHelper and DesignResizeThumb look this property up by the
        /// name IsEditable, so the CLR property must keep that name.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty;

        public static readonly DependencyProperty MoveDistrictModeProperty;
        /// <summary>
        /// Assigned only by the Loaded handler, so PartCanvas returns null until the box has
        /// loaded.
        /// </summary>
        private Canvas _partCanvas;

        private Grid _partContent;

        static DesignBox()
        {
            IsEditableProperty = DependencyProperty.Register("IsEditable",
                typeof (bool), typeof (DesignBox), new FrameworkPropertyMetadata(true));
            MoveDistrictModeProperty = DependencyProperty.Register("MoveDistrictMode", typeof (MoveDistrictModes),
                typeof (DesignBox));
            DefaultStyleKeyProperty.OverrideMetadata(typeof (DesignBox),
                new FrameworkPropertyMetadata(typeof (DesignBox)));
        }

        public DesignBox()
        {
            // Extended mode allows several items to be selected at once, and the group move and
            // resize act on all of them.
            SelectionMode = SelectionMode.Extended;
        }

        public Canvas PartCanvas
        {
            get { return _partCanvas; }
        }

        public Grid PartContent
        {
            get { return _partContent; }
        }

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool IsEditable
        {
            get { return (bool) GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        /// <summary>
        /// 移动方式
        /// </summary>
        public MoveDistrictModes MoveDistrictMode
        {
            get { return (MoveDistrictModes) GetValue(MoveDistrictModeProperty); }
            set { SetValue(MoveDistrictModeProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            _partContent = Template.FindName("PART_Content", this) as Grid;
            Loaded += DesignBoxLoaded;
            base.OnApplyTemplate();
        }

        private void DesignBoxLoaded(object sender, RoutedEventArgs e)
        {
            // The canvas is part of the items panel template, which exists only after the
            // presenter has generated the panel. The lookup therefore waits for Loaded and passes
            // the presenter as the templated parent.
            if (_partCanvas == null)
            {
                if (Template.FindName("PART_Presenter", this) is ItemsPresenter itemsPresenter)
                {
                    _partCanvas = ItemsPanel.FindName("PART_Canvas", itemsPresenter) as Canvas;
                    _partCanvas.Height = ActualHeight;
                    _partCanvas.Width = ActualWidth;
                }
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (_partCanvas != null)
            {
                // The clip stops items dragged past the visible area from drawing outside the box.
                // The canvas never shrinks, so items placed while the box was larger keep their
                // coordinates.
                _partCanvas.Clip =
                    new RectangleGeometry(new Rect(new Point(0, 0), new Size(ActualWidth, ActualHeight)));

                if (ActualHeight > _partCanvas.Height)
                {
                    _partCanvas.Height = ActualHeight;
                }
                if (ActualWidth > _partCanvas.Width)
                {
                    _partCanvas.Width = ActualWidth;
                }
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DesignBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DesignBoxItem;
        }

        public void DeselectAll()
        {
            try
            {
                // The selection is copied first because clearing IsSelected on a container removes
                // its item from SelectedItems, which would break enumeration of the live
                // collection.
                List<object> selectList = SelectedItems.Cast<object>().ToList();
                foreach (object o in selectList)
                {
                    var item = this.ItemContainerGenerator.ContainerFromItem(o) as DesignBoxItem;
                    // An item without a realized container can't be cleared through IsSelected, so
                    // it is removed from the collection directly.
                    if (item == null) SelectedItems.Remove(o);
                    else item.IsSelected = false;
                }
            }
            catch (Exception)
            {
                // Any failure falls back to clearing the whole selection, so the method still ends
                // with nothing selected.
                SelectedItems.Clear();
            }
        }
    }
}
