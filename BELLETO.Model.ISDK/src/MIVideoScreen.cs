/*
 * A window identified by a channel id and a screen id. It keeps the current and last screen info,
 * a description and an open flag, and can stop play.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIVideoScreen : MIVideoWin
    {
        int ChannelID { get; set; }
        int ScreenID { get; set; }
        VideoScreenInfo ScreenInfo { get; set; }
        VideoScreenInfo LastScreenInfo { get; set; }
        string Description { get; set; }
        bool IsOpenWin { get; set; }

        bool StopPlay();
    }
}
