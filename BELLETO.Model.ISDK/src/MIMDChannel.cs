/*
 * One channel with an id, a screen count and a read-only total. It creates video screens by id,
 * refreshes screen info and closes all screens.
 */
namespace BELLETO.Model.ISDK
{
    public interface MIMDChannel
    {
        int ChannelID { get; set; }
        int ScreenCount { get; set; }
        int TotleCount { get; }

        MIVideoScreen CreateVideoScreen(int screenID);

        void GetVideoScreenInfo();

        bool CloseAllScreen();
    }
}
