/*
 * Audio channel open modes; each member's int value is passed to the SDK.
 */
namespace BELLETO.ViewModel.Main.VoiceIntercom
{
    public enum AudioOpenMode
        {
            Talk,
            Listen,
            ListenAndTalk
    }
}
