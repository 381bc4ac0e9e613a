using System.Runtime.InteropServices;
using System.Text;

namespace BELLETO.Model.Common
{
    /// <summary>
    /// Plays sound files through the Windows media control interface (winmm's mciSendString).
    /// </summary>
    public static class MCISendCom
    {
        private const string Alias = "BELLETOSound";

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int mciSendString(string command, StringBuilder returnString, int returnLength, System.IntPtr callback);

        /// <summary>
        /// Starts playing the WAV file and returns at once; a sound still playing is stopped first.
        /// </summary>
        public static void PlaySound(string filePath)
        {
            mciSendString("close " + Alias, null, 0, System.IntPtr.Zero);
            mciSendString("open \"" + filePath + "\" type waveaudio alias " + Alias, null, 0, System.IntPtr.Zero);
            mciSendString("play " + Alias, null, 0, System.IntPtr.Zero);
        }
    }
}
