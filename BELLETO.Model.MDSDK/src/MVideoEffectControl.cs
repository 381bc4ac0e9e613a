/*
 * Adjusts the picture colour of one decoder video cell. Each assignment to Bright, Constrast,
 * Saturation or Hue stores the value and at once sends all four current values through
 * SetVideoEffect. That method writes them into the VideoCell given to the constructor, marks it
 * SetClientColor and hands it to TvWallControl.ExecuteVideoCellCmd, so the cell object is changed
 * in place for every holder of it.
 */
using Calrolia.DecoderService;
using Calrolia.DecoderService.Commands;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.MDSDK
{
    public class MVideoEffectControl : MIVideoEffectControl
    {
        private readonly TvWallControl _tvWallControl;
        private readonly VideoCell _videoCell;
        /// <summary>
        /// Backing fields are written directly rather than through the setters, so construction
        /// sends no command; all four colour values start at 127 and EffectMax at 255.
        /// </summary>
        public MVideoEffectControl(Calrolia.DecoderService.Commands.VideoCell videoCell, TvWallControl tvWallControl)
        {
            _videoCell = videoCell;
            _tvWallControl = tvWallControl;            
            EffectDefault = 127;
            EffectMax = 255;

            _bright = 127;
            _constrast = 127;
            _saturation = 127;
            _hue = 127;
            EffectMax = 255;
            EffectDefault = 127;
            _isFrontEnd = false;
        }

        protected int _bright;
        public int Bright
        {
            get
            {
                return _bright;
            }
            set
            {
                // Setting Bright to 200 sends brightness 200 with the unchanged contrast,
                // saturation and hue of 127, so each assignment costs one decoder command.
                _bright = value;
                SetVideoEffect();
            }
        }
        protected int _constrast;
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
        protected int _saturation;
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
        protected int _hue;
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

        protected int _effectDefault;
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
        protected int _effectMax;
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
        protected bool _isFrontEnd;
        public bool IsFrontEnd
        {
            get
            {
                return _isFrontEnd;
            }
            set
            {
                _isFrontEnd = value;
                GetVideoEffect();
            }
        }

        protected void GetVideoEffect()
        {
        }

        /// <summary>
        /// Any exception from ExecuteVideoCellCmd is not caught here and reaches whoever assigned
        /// the property. The field was already updated by then, so the getter returns the new value
        /// even when the command failed.
        /// </summary>
        protected void SetVideoEffect()
        {
            _videoCell.OperType = VideoCell.VideoOperType.SetClientColor;
            _videoCell.brightness = _bright;
            _videoCell.contrast = _constrast;
            _videoCell.saturation = _saturation;
            _videoCell.hue = _hue;


            _tvWallControl.ExecuteVideoCellCmd(_videoCell);
        }
    }

}
