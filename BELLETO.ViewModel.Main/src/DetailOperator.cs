/*
 * Groups four child configuration panels (display, record-query level, video-open and capture)
 * into one detail configuration page. The constructor builds all four children through InitData,
 * and each child is exposed through a notifying property for binding. Confirming runs the
 * children's OK commands one at a time. It stops at the first child whose IsConfigSucceed is
 * false, so the base OK handler runs only after all four succeed. Cancelling forwards cancel to
 * every child.
 */
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    public class DetailOperator : ConfigControl
    {
        public DetailOperator()
        {
            InitData();
        }

        private DisplayOperator _displayOper;
        private RecordLevelOperator _recordLevelOperator;
        private VideoOpenOperator _videoOpenOper;
        private CaptureOperator _captureOper;

        /// <summary>
        /// Sealed because the constructor calls it. Each call replaces all four children with new
        /// instances.
        /// </summary>
        protected sealed override void InitData()
        {
            _controlNameKey = "DetailConfigPrompt";
            _displayOper = new DisplayOperator();
            _recordLevelOperator = new RecordLevelOperator();
            _videoOpenOper = new VideoOpenOperator();
            _captureOper = new CaptureOperator(); 
        }

        public DisplayOperator DisplayOper
        {
            get { return _displayOper; }
            set
            {
                _displayOper = value;
                NotifyChange();
            }
        }

        public RecordLevelOperator RecordLevelOperator
        {
            get { return _recordLevelOperator; }
            set
            {
                _recordLevelOperator = value;
                NotifyChange();
            }
        }

        public VideoOpenOperator VideoOpenOper
        {
            get { return _videoOpenOper; }
            set
            {
                _videoOpenOper = value;
                NotifyChange();
            }
        }

        public CaptureOperator CaptureOper
        {
            get { return _captureOper; }
            set
            {
                _captureOper = value;
                NotifyChange();
            }
        }  

        /// <summary>
        /// Order matters here. When a later child fails, the children before it have already run
        /// their OK command. The early return then skips the remaining children and
        /// base.ExOKCommand.
        /// </summary>
        protected override void ExOKCommand()
        {
            _displayOper.OKCommand.Execute(null);
            if (_displayOper.IsConfigSucceed == false) return;
            _recordLevelOperator.OKCommand.Execute(null);
            if (_recordLevelOperator.IsConfigSucceed == false) return;
            _videoOpenOper.OKCommand.Execute(null);
            if (_videoOpenOper.IsConfigSucceed == false) return;
            _captureOper.OKCommand.Execute(null);
            if (_captureOper.IsConfigSucceed == false) return;
            base.ExOKCommand();
        }

        /// <summary>
        /// Unlike OK, every child is cancelled whatever the others do, and the base cancel handler
        /// is not called.
        /// </summary>
        protected override void ExCancleCommand()
        {
            _displayOper.CancleCommand.Execute(null);
            _recordLevelOperator.CancleCommand.Execute(null);
            _videoOpenOper.CancleCommand.Execute(null);
            _captureOper.CancleCommand.Execute(null); 
        }

    }
}
