/*
 * Base for video player view models. It declares the operations a player must provide (close,
 * capture with or without a file name, adding a frame tag, and testing whether an object is open)
 * and exposes the related encoder together with its effect, volume and stream-info controls.
 * SetRelationSelected marks the related encoder as selected when it has one that is not yet
 * selected.
 */
using BELLETO.ViewModel.Base;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Geometry;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    public abstract class VideoPlayControl : ViewModelBase
    {
        protected Entity _relationEncoder;
        protected VideoEffectControl _videoEffectCtrl;
        protected VideoVolumeControl _videoVolumeCtrl;
        protected StreamInfoControl _streamInfoCtrl;

        #region PublicMethod

        public abstract void Close();
        public abstract void Capture();
        /// <summary>
        /// Returns a bool, which other code uses to check whether the capture succeeded.
        /// </summary>
        public abstract bool Capture(string filename);
        public abstract void AddFrameTag();

        public abstract bool TestOpen(object obj);

        #endregion

        #region Property

        public Entity RelationEncoder
        {
            get { return _relationEncoder; }
            set { _relationEncoder = value; }
        }

        public VideoEffectControl VideoEffectCtrl
        {
            get { return _videoEffectCtrl; }
            set { _videoEffectCtrl = value; }
        }

        public VideoVolumeControl VideoVolumeCtrl
        {
            get { return _videoVolumeCtrl; }
            set { _videoVolumeCtrl = value; }
        }

        public StreamInfoControl StreamInfoCtrl
        {
            get { return _streamInfoCtrl; }
            set { _streamInfoCtrl = value; }
        }

        #endregion
        /// <summary>
        /// Sets IsSelected only when it is false, so an already selected encoder is not reassigned;
        /// it does nothing if there is no encoder.
        /// </summary>
        public virtual void SetRelationSelected()
        {
            if (_relationEncoder != null && !_relationEncoder.IsSelected) _relationEncoder.IsSelected = true;
        }
    }
}
