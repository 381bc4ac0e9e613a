/*
 * Exposes brightness, contrast, saturation and hue for one playback handle on a scale whose
 * default is 128, while the play SDK takes values centred on zero. Each colour setter stores its
 * value and then sends all four values to the SDK. The constructor and the IsFrontEnd setter read
 * the four values back and shift them by 128.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MVideoEffectControl :MIVideoEffectControl
    {
        private readonly int _playhandle;

        /// <summary>
        /// These hold the SDK's zero-centred values and are refilled on every get or set.
        /// </summary>
        private int _pvgbright;
        private int _pvgconstrast;
        private int _pvgsaturation;
        private int _pvghue;
        protected int _bright;
        protected int _constrast;
        protected int _saturation;
        protected int _hue;
        protected int _effectDefault;
        protected int _effectMax;
        protected bool _isFrontEnd;

        public MVideoEffectControl(int playHandle)
        {
            _playhandle = playHandle;
            // GetVideoEffect at the end of the constructor overwrites all four of these with the
            // SDK's values plus 128.
            _bright = 128;
            _constrast = 128;
            _saturation = 128;
            _hue = 128;
            _effectMax = 255;
            _effectDefault = 128;
            _isFrontEnd = false;
            GetVideoEffect();
        }

        public int Bright
        {
            get
            {
                return _bright;
            }
            set
            {
                _bright = value;
                // Setting one component resends all four, so the others must already hold the
                // intended values.
                SetVideoEffect();
            }
        }

        public int Constrast
        {
            get
            {
                return _constrast;
            }
            set
            {
                _constrast = value;
                SetVideoEffect();
            }
        }

        public int Saturation
        {
            get
            {
                return _saturation;
            }
            set
            {
                _saturation = value;
                SetVideoEffect();
            }
        }

        public int Hue
        {
            get
            {
                return _hue;
            }
            set
            {
                _hue = value;
                SetVideoEffect();
            }
        }

        /// <summary>
        /// Nothing in this class passes EffectDefault or EffectMax to the SDK.
        /// </summary>
        public int EffectDefault
        {
            get
            {
                return _effectDefault;
            }
            set
            {
                _effectDefault = value;
            }
        }

        public int EffectMax
        {
            get
            {
                return _effectMax;
            }
            set
            {
                _effectMax = value;
            }
        }

        public bool IsFrontEnd
        {
            get
            {
                return _isFrontEnd;
            }
            set
            {
                _isFrontEnd = value;
                // Changing the flag rereads the colours; the flag itself is not sent to the SDK
                // here.
                GetVideoEffect();
            }
        }

        private void SetVideoEffect()
        {
            // Example: Bright 200 is sent as 72 and Bright 128 as 0, with no clamping.
            _pvgbright = _bright - 128;
            _pvgconstrast = _constrast - 128;
            _pvgsaturation = _saturation - 128;
            _pvghue = _hue - 128;
            NP_PlaySDK.NP_PLAY_SetColor(_playhandle,_pvgbright, _pvgconstrast, _pvgsaturation, _pvghue);
        }
        private void GetVideoEffect()
        {
            NP_PlaySDK.NP_PLAY_GetColor(_playhandle, out _pvgbright, out _pvgconstrast, out _pvgsaturation, out _pvghue);
            // This is the inverse of SetVideoEffect: an SDK value of -28 becomes 100.
            _bright = _pvgbright + 128;
            _constrast = _pvgconstrast + 128;
            _saturation = _pvgsaturation + 128;
            _hue = _pvghue + 128;
        }
    }

}
