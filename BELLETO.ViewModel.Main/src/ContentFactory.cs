/*
 * Returns the view control for a main menu button, creating it by name on the first request. It
 * caches the control in a static dictionary, so later requests for the same ContentName reuse one
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    public class ContentFactory
    {
        public static Dictionary<string, UserControl> controlDic = new Dictionary<string, UserControl>();
        public static UserControl GetContent(MainMenuButton menuButton)
        {
            try
            {
                UserControl contentControl;
                controlDic.TryGetValue(menuButton.ContentName, out contentControl);
                if (contentControl == null)
                {
                    // The type name is ContentName plus "Content", so ContentName "Video" gives
                    // "VideoContent"; a null result is returned but not cached, and the next call
                    // tries again.
                    contentControl = CreatorCom.CreateObject("SVCP", "BELLETO.View.Main", menuButton.ContentName + "Content") as UserControl;
                    if (contentControl != null) controlDic.Add(menuButton.ContentName, contentControl);
                    return contentControl;
                }
                else
                {
                    return contentControl;
                }


            }
            catch (Exception ex)
            {
                // Failures are passed to GlobalManager.ThrowException and the caller receives
                // null.
                GlobalManager.ThrowException(ex);
                return null;
            }
        }
    }
}
