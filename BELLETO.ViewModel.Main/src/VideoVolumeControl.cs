/*
 * Binds volume and sound-on state to a volume model. The volume passes straight through, while the
 * sound-on flag is kept here and pushed to the model as OpenSound or CloseSound.
 */
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class VideoVolumeControl : ViewModelBase
    {
        readonly MIVideoVolumeControl _videoVolumeCtrl;
        /// <summary>
        /// Starts true regardless of the model's state.
        /// </summary>
        bool _isSoundOpened = true;

        public VideoVolumeControl(MIVideoVolumeControl volume)
        {
            _videoVolumeCtrl = volume;
        }
        public int MaxVolume
        {
            get { return _videoVolumeCtrl.MaxVolume; }
        }
        public int Volume
        {
            get { return _videoVolumeCtrl.Volume; }
            set
            {
                _videoVolumeCtrl.Volume = value;
                NotifyChange();
            }
        }
        public bool IsSoundOpened
        {
            get { return _isSoundOpened; }
            set
            {
                // The model is called on every set, even when the value is unchanged.
                _isSoundOpened = value;
                IsSoundOpenedChange();
                NotifyChange();
            }
        }
        private void IsSoundOpenedChange()
        {
            if (_isSoundOpened)
                _videoVolumeCtrl.OpenSound();
            else
                _videoVolumeCtrl.CloseSound();
        }

        /// <summary>
        /// Updates the flag and notifies only when it differs, and never calls OpenSound or
        /// CloseSound; only the IsSoundOpened setter changes the model's sound.
        /// </summary>
        public void SetSoundOpend(bool isSound)
        {
            if (!Equals(_isSoundOpened, isSound))
            {
                _isSoundOpened = isSound;
                NotifyChange(nameof(IsSoundOpened));
            }
        }
    }
}
