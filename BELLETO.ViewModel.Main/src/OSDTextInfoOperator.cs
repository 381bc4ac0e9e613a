/*
 * Manages the OSD items of one mode as two lists: a palette of available types built from the
 * source list, and the placed items built from the data list. Selection is mirrored between the
 * two by OSDTextType. Double-clicking a palette entry places a deep copy of it at the next 25-unit
 * row, and only if its type is not placed yet. The copy goes into both the placed list and the
 * underlying data list. Removal deletes an item from both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class OSDTextInfoOperator : ObjectControl
    {
        private readonly OSDTextDataByTypeAssist _osdTextDataByTypeA;

        private ControlDataCollection _osdTextDataSourceCol;
        private OSDText _currentOSDText;

        private int _addCount = 0;

        public OSDTextInfoOperator(OSDTextDataByTypeAssist dataByTypeA)
        {
            _osdTextDataByTypeA = dataByTypeA;
            InitData();
        }

        protected sealed override void InitData()
        {
            _osdTextDataSourceCol = new ControlDataCollection();

            // Palette entries get no ParentObject and use their own selection handler.
            foreach (var item in _osdTextDataByTypeA.OSDTextDataSourceList)
            {
                var info = new OSDText(item);
                info.IsSelectedChanged += OSDTextIsSelectedChanged;
                _osdTextDataSourceCol.Add(info);
            }

            foreach (var item in _osdTextDataByTypeA.OSDTextDataList)
            {
                var info = new OSDText(item)
                {
                    ParentObject = this
                };
                // Placed items are parented here, so their grandparent is the config operator that
                // supplies the canvas size.
                info.IsSelectedChanged += OldOSDIsSelectedChanged;
                ObjectControlS.Add(info);
            }

            base.InitData();
        }

        //选中相似的复制OSD 行选中
        private void OSDTextIsSelectedChanged(object sender, EventArgs e)
        {
            var textInfo = sender as OSDText;
            if (textInfo != null && textInfo.IsSelected)
            {
                // When a palette entry is selected, CurrentObject is set to each unselected placed
                // item of the same type; if there are several, the last one wins.
                foreach (var info in
                    ObjectControlS.Cast<OSDText>().Where(
                        vmosdTextInfo => vmosdTextInfo.MOSDTextInfoItem.OSDTextType == textInfo.MOSDTextInfoItem.OSDTextType
                            && !vmosdTextInfo.IsSelected))
                {
                    CurrentObject = info;
                }
            }
        }
        //选中OSD 行选中
        private void OldOSDIsSelectedChanged(object sender, EventArgs e)
        {
            var textInfo = sender as OSDText;
            if (textInfo != null && textInfo.IsSelected)
            {
                // Selecting a placed item also selects every unselected palette entry of the same
                // type.
                foreach (var info in
                    _osdTextDataSourceCol.Cast<OSDText>().Where(
                        vmosdTextInfo => vmosdTextInfo.MOSDTextInfoItem.OSDTextType == textInfo.MOSDTextInfoItem.OSDTextType
                            && !vmosdTextInfo.IsSelected))
                {
                    info.IsSelected = true;
                }
            }
        }

        public ControlDataCollection OSDTextDataSourceCol
        {
            get { return _osdTextDataSourceCol; }
        }

        public OSDText CurrentOSDText
        {
            get { return _currentOSDText; }
            set
            {
                _currentOSDText = value;
                NotifyChange();
            }
        }

        protected override void ExMouseDoubleClickCommand()
        {
            var textInfo = _currentOSDText;
            // Does nothing when no palette entry is current or when an item of that type is
            // already placed.
            if (textInfo != null && !TestAdded(textInfo))
            {
                var paOper = (OSDTextConfigOperator) ParentObject;
                // Rows are 25 units apart. For example, at a height of 100 with _addCount 3,
                // 4*25=100 is not over 100, so the item goes at 75. With _addCount 4, 125 is over
                // 100, so the count resets and the item goes at 0.
                var pointY = (_addCount + 1)*25;
                if (pointY > paOper.DesignerHight) _addCount = 0;
                // Deep-copies the record so that the placed item does not share data with its
                // palette entry.
                var newInfo = CloneCom.DeepCopy(textInfo.MOSDTextInfoItem);
                // In an object initializer, ParentObject is assigned first, so the PointX and
                // PointY setters can already reach the canvas size.
                var info = new OSDText(newInfo)
                {
                    ParentObject = this,
                    PointX = 0,
                    PointY = _addCount*25,
                    Width = 150,
                    Height = 25
                };
                info.IsSelectedChanged += OldOSDIsSelectedChanged;

                // Added to the data list as well as to the displayed list, so the two stay in
                // step.
                _osdTextDataByTypeA.OSDTextDataList.Add(newInfo);
                ObjectControlS.Add(info);
                CurrentObject = info;
                _addCount++;
            }
        }

        private bool TestAdded(OSDText info)
        {
            // Matches by OSDTextType only, so each type can be placed at most once through
            // double-click.
            return ObjectControlS.Cast<OSDText>().Any(
                containInfo => info.MOSDTextInfoItem.OSDTextType == containInfo.MOSDTextInfoItem.OSDTextType);
        }

        public void RemoveObjectItem(OSDText osdCell)
        {
            SetCurrentSimpleDel(null);
            ObjectControlS.Remove(osdCell);
            // Removes the record from the data list as well, keeping it in step with the displayed
            // items.
            _osdTextDataByTypeA.OSDTextDataList.Remove(osdCell.MOSDTextInfoItem);
        }
    }
}
