/*
 * Loads the OSD overlay settings from a global XML config file and builds two item lists from
 * them, one for real-time and one for playback, each parented to this object. Its control command
 * opens a second, freshly loaded instance in a config window. When that window's OK is pressed,
 * the instance that opened it adopts the edited data, saves it, rebuilds its lists and publishes
 * change events for both modes. DesignerWith and DesignerHight hold the canvas size that the child
 * items use to scale positions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class OSDTextConfigOperator : ConfigControl
    {
        private MOSDTextDataAssist _osdTextInfoA;

        private OSDTextInfoOperator _realTimeOSDTextInfoOper;
        private OSDTextInfoOperator _playbackOSDTextInfoOper;

        private double tx;
        private double ty;

        public OSDTextConfigOperator()
        {
            var filename = GlobalMethod.GetConfigFilename(@"GlobalManage\OSDConfigInfo.xml");
            _osdTextInfoA = new MOSDTextDataAssist(filename);

            _controlCommand = new DelegateCommand(p => ExOpenConfigWin());
            // Builds the two lists from the data just loaded.
            InitData();
        }

        protected sealed override void InitData()
        {
            // ParentObject is set so that each list's items can reach DesignerWith and
            // DesignerHight through their grandparent.
            _realTimeOSDTextInfoOper = new OSDTextInfoOperator(_osdTextInfoA.OSDTextDataM.RealTimeTypeA)
            {
                ParentObject = this
            };
            _playbackOSDTextInfoOper = new OSDTextInfoOperator(_osdTextInfoA.OSDTextDataM.PlaybackTypeA)
            {
                ParentObject = this
            };
        }

        /// <summary>
        /// Canvas size in designer units, used by OSDText to turn stored fractions into positions.
        /// </summary>
        public double DesignerWith
        {
            get { return tx; }
            set { tx = value; }
        }

        public double DesignerHight
        {
            get { return ty; }
            set { ty = value; }
        }

        public OSDTextInfoOperator RealTimeOSDTextInfoOper
        {
            get { return _realTimeOSDTextInfoOper; }
            set { _realTimeOSDTextInfoOper = value; }
        }

        public OSDTextInfoOperator PlaybackOSDTextInfoOper
        {
            get { return _playbackOSDTextInfoOper; }
            set { _playbackOSDTextInfoOper = value; }
        }

        private void ExOpenConfigWin()
        {
            // Edits go to a separate instance read again from the file, so cancelling leaves this
            // object's data untouched.
            var info = new OSDTextConfigOperator();
            // Subscribes so this object adopts the edited data when OK is pressed.
            info.ObjectNotified += EditObjectNotified;
            var data = new WindowData
            {
                WinName = "OSD叠加配置",
                RefStr = "OSDTextConfigCtl",
                DataContext = info,
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>()
                .Publish(data);
        }

        protected override void ExOKCommand()
        {
            // Notification runs first, so the opener has saved and rebuilt its lists before the
            // change events go out.
            OnObjectNotified();
            // Both events are published with a null payload; they only signal that the OSD
            // settings changed.
            GlobalManager.EventAggreator.GetEvent<OSDTextRealTimeChangeEvent>().Publish(null);
            GlobalManager.EventAggreator.GetEvent<OSDTextPlaybackChangeEvent>().Publish(null);
            base.ExOKCommand();
        }

        /// <summary>
        /// The sender must be an OSDTextConfigOperator. The opener takes over its data object,
        /// saves it and rebuilds both lists from it.
        /// </summary>
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            var info = (OSDTextConfigOperator)sender;
            _osdTextInfoA = info._osdTextInfoA;
            _osdTextInfoA.SaveData();
            InitData();
            base.EditObjectNotified(sender, e);
        }
    }
}
