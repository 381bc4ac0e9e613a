/*
 * Holds the sizes for the PTZ direction buttons: the widths of the horizontal buttons and their
 * arrows, the heights of the vertical buttons and their arrows, and an outer margin. Each setter
 * raises a change notification so bound views resize.
 */
using System.Windows;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
   public class PTZButtonSize:ObjectControl
    {
        /// <summary>
        /// 水平方向按钮宽度
        /// </summary>
        private double _hwith;
        public double HWith
        {
            get { return _hwith; }
            // None of the setters checks its value; any double is stored and notified as given.
            set { _hwith = value;
            NotifyChange(); }
        }

        /// <summary>
        /// 水平方向箭头按钮宽度
        /// </summary>
        private double _hxwith;
        public double HXWith
        {
            get { return _hxwith; }
            set { _hxwith = value;
            NotifyChange(); }
        }
        /// <summary>
        /// 垂直方向按钮高度
        /// </summary>
        private double _vheight;
        public double VHeight
        {
            get { return _vheight; }
            set { _vheight = value;
            NotifyChange(); }
        }
        /// <summary>
        /// 垂直方向箭头按钮高度
        /// </summary>
        private double _vyheight;
        public double VYHeight
        {
            get { return _vyheight; }
            set { _vyheight = value;
            NotifyChange(); }
        }
        /// <summary>
        /// 按钮外部的边距
        /// </summary>
        private Thickness marginthickess;
        /// <summary>
        /// Thickness is a struct, so the getter returns a copy. Changing a side on the returned
        /// value does not raise a notification; a whole new Thickness has to be assigned.
        /// </summary>
        public Thickness MarginThickess
        {
            get
            {
                return marginthickess;
            }
            set { marginthickess = value;
            NotifyChange();
            }

        }

    }
}
