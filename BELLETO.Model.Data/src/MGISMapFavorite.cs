/*
 * Stores a favorite map location with a type, an extent rectangle, a resolution and a name. The
 * Name setter rejects any input that fails the NotSpecialCharacter check.
 */
using System;
using System.Windows;
using BELLETO.Model.Common;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// GIS收藏地点
    /// </summary>
    [Serializable]
    public class MGISMapFavorite : MMapData
    {
        private string _name;
        /// <summary>
        /// 收藏类型
        /// </summary>
        public MGISMapFavoriteTypes FavoriteType { get; set; }
        /// <summary>
        /// 范围
        /// </summary>
        public Rect Extent { get; set; }
        /// <summary>
        /// 分辨率
        /// </summary>
        public double Resolution { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set 
            {
                // Assigning the current value again does nothing, so no check or message runs.
                if (_name != value)
                {
                    if (!InputRegex.RegexInputData(RegexType.NotSpecialCharacter, value))
                    {
                        // On rejection the old name is kept. The message box is queued on the UI
                        // dispatcher with BeginInvoke, so the setter returns without waiting for
                        // it to be closed.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Xceed.Wpf.Toolkit.MessageBox.Show("名称包含特殊字符！");
                        }));
                    }
                    else _name = value;
                }
            }
        }
    }
}
