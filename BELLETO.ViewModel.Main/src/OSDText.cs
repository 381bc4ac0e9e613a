/*
 * Wraps one OSD text record for a designer canvas. Position is stored as fractions of the designer
 * size and shown in designer units, while width and height are stored as they are. Scaling uses
 * DesignerWith and DesignerHight of the grandparent, which must be an OSDTextConfigOperator before
 * any position property or size setter is used. Every position or size setter recomputes the
 * stored right-edge fraction and raises change notification.
 */
using System.Windows.Controls;
using System.Windows.Input;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class OSDText : ObjectControl
    {
        public readonly MOSDTextData MOSDTextInfoItem;

        public OSDText(MOSDTextData mOSDTextInfo)
        {
            MOSDTextInfoItem = mOSDTextInfo;
            // The flags start from the stored alignment. Any alignment other than Left or Right
            // leaves both flags false.
            _isLeft = MOSDTextInfoItem.AlignType == OSDTextDataAlignTypes.Left;
            _isRight = MOSDTextInfoItem.AlignType == OSDTextDataAlignTypes.Right;
        }

        /// <summary>
        /// The label shown is the record's type description.
        /// </summary>
        public string Name { get { return MOSDTextInfoItem.TypeDescription; } }

        public double PointX
        {
            get
            {
                var paOper = (OSDTextConfigOperator)ParentObject.ParentObject;
                // For example, a stored 0.25 on a designer 800 wide reads as 200. Setting 200
                // stores 200 / 800 = 0.25.
                return MOSDTextInfoItem.PointX * paOper.DesignerWith;
            }
            set
            {
                var paOper = (OSDTextConfigOperator) ParentObject.ParentObject;
                MOSDTextInfoItem.PointX = value / paOper.DesignerWith;
                SetEndPoint();
                NotifyChange();
            }
        }

        public double PointY
        {
            get
            {
                var paOper = (OSDTextConfigOperator)ParentObject.ParentObject;
                return MOSDTextInfoItem.PointY * paOper.DesignerHight;
            }
            set
            {
                var paOper = (OSDTextConfigOperator)ParentObject.ParentObject;
                MOSDTextInfoItem.PointY = value / paOper.DesignerHight;
                SetEndPoint();
                NotifyChange();
            }
        }

        /// <summary>
        /// Width and Height are kept in designer units, not as fractions.
        /// </summary>
        public double Width
        {
            get
            {
                return MOSDTextInfoItem.Width;
            }
            set
            {
                MOSDTextInfoItem.Width = value;
                SetEndPoint();
                NotifyChange();
            }
        }

        public double Height
        {
            get
            {
                return MOSDTextInfoItem.Height;
            }
            set
            {
                MOSDTextInfoItem.Height = value;
                SetEndPoint();
                NotifyChange();
            }
        }

        private bool _isLeft;
        private bool _isRight;

        public bool IsLeft
        {
            get { return _isLeft; }
            set
            {
                _isLeft = value;
                // IsLeft is the only place that writes AlignType here: true stores Left, false
                // stores Right.
                MOSDTextInfoItem.AlignType = _isLeft ? OSDTextDataAlignTypes.Left : OSDTextDataAlignTypes.Right;
                NotifyChange();
            }
        }
        public bool IsRight
        {
            get { return _isRight; }
            // Stores the flag and notifies, but leaves AlignType unchanged.
            set
            {
                _isRight = value;
                NotifyChange();
            }
        }

        public OSDTextDataAlignTypes AlignType { get { return MOSDTextInfoItem.AlignType; } }

        /// <summary>
        /// Stores the right edge as a fraction of designer width. For example, PointX 200 plus
        /// Width 150 on a width of 800 gives 350 / 800 = 0.4375.
        /// </summary>
        private void SetEndPoint()
        {
            var paOper = (OSDTextConfigOperator)ParentObject.ParentObject;
            var endPointX = PointX + MOSDTextInfoItem.Width;
            MOSDTextInfoItem.EndPointX = endPointX / paOper.DesignerWith;
        }

        #region DelSelfCmd

        private ICommand _delSelfCmd;
        public ICommand DelSelfCmd
        {
            // The command is created on first use and reused after that.
            get { return _delSelfCmd ?? (_delSelfCmd = new DelegateCommand(p => ExDelSelfCmd())); }
        }

        private void ExDelSelfCmd()
        {
            // Removal is delegated to the owning list, which also drops the underlying record. It
            // does nothing if the parent is not an OSDTextInfoOperator.
            var textInfoOper = ParentObject as OSDTextInfoOperator;
            if (textInfoOper != null) textInfoOper.RemoveObjectItem(this);
        }

        #endregion
    }
}
