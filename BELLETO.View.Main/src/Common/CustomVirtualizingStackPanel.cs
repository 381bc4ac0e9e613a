/*
 * Virtualizing stack panel that lets a list or tree scroll an item into view by its index, even
 * when the item's container has not been generated yet.
 */
using System.Windows.Controls;

namespace BELLETO.View.Common
{
    public class CustomVirtualizingStackPanel : VirtualizingStackPanel
    {
        /// <summary>
        /// 将指定索引的项滚动到可见区域
        /// </summary>
        public void BringIntoView(int index)
        {
            BringIndexIntoView(index);
        }
    }
}
