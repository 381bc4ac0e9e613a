/*
 * Config panel for a text mark: it holds an MOSDText built for one drawn OSDData and places its
 * anchor from the drawn rectangle. IsLeft picks left or right alignment and stores the anchor as a
 * fraction of the window size. OK is refused while the text is empty.
 */
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class OSDTextMark : ConfigControl
    {
        /// <summary>
        /// The object that the Text and IsLeft setters write into and that OSDTextItem exposes.
        /// </summary>
        private readonly MOSDText _osdText;
        private OSDData _osdData;

        public MOSDText OSDTextItem
        {
            get { return _osdText; }
        }

        public OSDTextMark(OSDData osdData)
        {
            _osdData = osdData;
            _osdText = new MOSDText();
            // Runs only after _osdData and _osdText are assigned, because the setter reads both;
            // this gives left alignment and a starting position.
            IsLeft = true;
        }

        public string Text
        {
            get { return _osdText.Text; }
            set
            {
                _osdText.Text = value;
                NotifyChange();
            }
        }

        private bool _isLeft;
        public bool IsLeft
        {
            get { return _isLeft; }
            set
            {
                _isLeft = value;
                _osdText.AlignType = _isLeft ? OSDTextAlignTypes.Left : OSDTextAlignTypes.Right;

                // Left uses the rectangle's top-left corner and right uses its bottom-right.
                // Example: SourceRect (100,50,200,100) in a 800×600 WinRect gives 0.125, 0.083 for
                // left and 0.375, 0.25 for right.
                double x, y;
                if (_isLeft)
                {
                    x = _osdData.SourceRect.X;
                    y = _osdData.SourceRect.Y;
                }
                else
                {
                    x = _osdData.SourceRect.X + _osdData.SourceRect.Width;
                    y = _osdData.SourceRect.Y + _osdData.SourceRect.Height;
                }

                _osdText.PointX = x / _osdData.WinRect.Width;
                _osdText.PointY = y / _osdData.WinRect.Height;
                NotifyChange();
            }
        }

        private bool _isRight;
        public bool IsRight
        {
            get { return _isRight; }
            set
            {
                // Only stores and notifies; alignment and position are set solely through IsLeft.
                _isRight = value;
                NotifyChange();
            }
        }

        public OSDTextAlignTypes AlignType
        {
            get { return _osdText.AlignType; }
        }

        protected override void ExOKCommand()
        {
            // Null or empty text shows a message box and skips base.ExOKCommand.
            if (string.IsNullOrEmpty(Text))
            {
                MessageBox.Show("叠加的字符不能为空");
            }
            else
                base.ExOKCommand();
        }
    }
}
