/*
 * Pool of pop-up notice windows (MsgPopWin) stacked up from the bottom right of the screen. A
 * notice takes the lowest slot no shown notice holds, in a window that has been hidden (slot -1)
 * or a new one. An automatic notice hides after ShowTime seconds unless the mouse is over it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BELLETO.ViewModel.Main;

namespace BELLETO.View.Main
{
    public class MsgPopWinFact
    {
        private readonly List<MsgPopWin> _popWins = new List<MsgPopWin>();

        /// <summary>
        /// 显示消息框
        /// </summary>
        public void ShowMsgPop(object content, MsgPopData data)
        {
            if (content == null) return;
            var element = content as FrameworkElement;
            if (element != null && data.DataContext != null) element.DataContext = data.DataContext;
            int index = 0;
            while (_popWins.Exists(w => w.WinIndex == index)) index++;
            var win = _popWins.Find(w => w.WinIndex == -1);
            if (win == null)
            {
                win = new MsgPopWin();
                _popWins.Add(win);
            }
            win.WinIndex = index;
            win.Title = data.WinName;
            win.MyContent.Content = content;
            if (data.IsAuto)
            {
                win.Timer.Interval = TimeSpan.FromSeconds(data.ShowTime);
                win.Timer.Start();
            }
            win.ShowTipDispatcher();
        }

        /// <summary>
        /// 关闭所有消息框
        /// </summary>
        public void CleanUp()
        {
            foreach (var win in _popWins) win.Close();
            _popWins.Clear();
        }
    }
}
