/*
 * Exposes a video-effect model's brightness, contrast, saturation, hue, maximum and front-end flag
 * to bindings. Each change is written straight through to the model, then a change notification is
 * raised. A command resets one effect, or all four, to the model's single default value.
 */
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class VideoEffectControl : ViewModelBase
    {
        readonly MIVideoEffectControl _videoEffectCtrl;

        public VideoEffectControl(MIVideoEffectControl item)
        {
            _videoEffectCtrl = item;
        }
        #region Prooerty

        public int EffectMax
        {
            get { return _videoEffectCtrl.EffectMax; }
            set
            {
                // Only stored on the model; current effect values are not adjusted to the new
                // maximum here.
                _videoEffectCtrl.EffectMax = value;
                NotifyChange();
            }
        }
        public int Bright
        {
            get { return _videoEffectCtrl.Bright; }
            set
            {
                _videoEffectCtrl.Bright = value;
                NotifyChange();
            }
        }
        public int Contrast
        {
            // Maps to the model's Constrast member.
            get { return _videoEffectCtrl.Constrast; }
            set
            {
                _videoEffectCtrl.Constrast = value;
                NotifyChange();
            }
        }       
        public int Saturation
        {
            get { return _videoEffectCtrl.Saturation; }
            set
            {
                _videoEffectCtrl.Saturation = value;
                NotifyChange();
            }
        }
        public int Hue
        {
            get { return _videoEffectCtrl.Hue; }
            set
            {
                _videoEffectCtrl.Hue = value;
                NotifyChange();
            }
        }

        public bool IsFrontEnd
        {
            get { return _videoEffectCtrl.IsFrontEnd; }
            set
            {
                _videoEffectCtrl.IsFrontEnd = value;
                NotifyChange();
            }
        }
        #endregion
        #region Cmd
        ICommand _setDefaultCmd;

        /// <summary>
        /// The command is created on first access, and the same instance is returned afterwards.
        /// </summary>
        public ICommand SetDefaultCmd
        {
            get
            {
                if (null == _setDefaultCmd)
                    _setDefaultCmd = new DelegateCommand(ExSetAllDefaultCmd);
                return _setDefaultCmd;
            }
        }

        private void ExSetAllDefaultCmd(object obj)
        {
            // The command parameter must be a boxed VideoEffectTypes value. A null or another type
            // makes the unboxing cast throw, and an enum value with no case does nothing.
            switch ((VideoEffectTypes)obj)
            {
                case VideoEffectTypes.All:
                    // Assigning through the properties rather than the model makes each reset
                    // raise its change notification; EffectMax and IsFrontEnd are left untouched.
                    this.Bright = _videoEffectCtrl.EffectDefault;
                    this.Contrast = _videoEffectCtrl.EffectDefault;
                    this.Saturation = _videoEffectCtrl.EffectDefault;
                    this.Hue = _videoEffectCtrl.EffectDefault;
                    break;
                case VideoEffectTypes.Bright:
                    this.Bright = _videoEffectCtrl.EffectDefault;
                    break;
                case VideoEffectTypes.Contrast:
                    this.Contrast = _videoEffectCtrl.EffectDefault;
                    break;
                case VideoEffectTypes.Saturation:
                    this.Saturation = _videoEffectCtrl.EffectDefault;
                    break;
                case VideoEffectTypes.Hue:
                    this.Hue = _videoEffectCtrl.EffectDefault;
                    break;
            }
        }
        #endregion
    }
}
