/*
 * Edits a custom grid size for an ExVideoWinOperator, with rows and columns starting at 5.
 * Confirming rejects zero or negative values with a message and keeps the dialog open. Otherwise
 * it writes the row count, column count, Custom layout type and their product as the layout count,
 * then closes the dialog. Cancelling closes it without changes.
 */
using Xceed.Wpf.Toolkit;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class VideoViewConfigOperator : ConfigControl
    {
        private readonly ExVideoWinOperator _videoViewOper;

        public VideoViewConfigOperator(ExVideoWinOperator oper)
        {
            _videoViewOper = oper;
        }

        protected int _rowNum = 5;
        public int RowNum
        {
            get
            {
                return _rowNum;
            }

            set
            {
                _rowNum = value;
                this.NotifyChange();
            }
        }

        protected int _columnNum = 5;
        public int ColumnNum
        {
            get
            {
                return _columnNum;
            }

            set
            {
                _columnNum = value;
                this.NotifyChange();
            }
        }

        protected override void ExOKCommand()
        {
            if (_rowNum <= 0)
            {
                MessageBox.Show("视图行数必须大于0");
                return;
            }
            if (_columnNum <= 0)
            {
                MessageBox.Show("视图列数必须大于0");
                return;
            }
            _videoViewOper.RowCount = _rowNum;
            _videoViewOper.ColumnCount = _columnNum;
            _videoViewOper.LayoutType = WPFCtl.Simple.LayoutTypes.Custom;
            // The cell count is rows times columns, so the default 5 by 5 gives 25.
            _videoViewOper.LayoutCount = _rowNum * _columnNum;
            base.OnConfigClose();
        }

        protected override void ExCancleCommand()
        {
            base.OnConfigClose();
        }
    }
}
