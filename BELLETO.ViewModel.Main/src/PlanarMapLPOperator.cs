/*
 * Keeps the map entries chosen for loop play and turns them into a list of related encoder
 * entities that the base loop-play logic cycles through free video windows. Entries arrive by
 * drag, either as one tree entity or as a list from a plan, and each added entry gets its menus
 * updated. Every change to the collection rebuilds EncoderCol and IsPlayEnable; during play the
 * timer is stopped around the rebuild and restarted, or play ends if nothing remains. The
 * overrides pick the playing windows, set their pause flags and track which entry is current.
 * Assigning a new PlanarMapItemCol moves the change handler to the new collection.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

#endregion

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 电子地图轮巡操作模式类型
    /// </summary>
    public class PlanarMapLPOperator : AVideoWinLTOperator
    {
        /// <summary>
        /// Source of the video windows that InitPlayContainer filters.
        /// </summary>
        private readonly VideoWinOperator _videoWinOper;

        public PlanarMapLPOperator(VideoWinOperator videoWinOper) {
            _videoWinOper = videoWinOper;
            _planarMapItemCol = new ControlDataCollection();
            _planarMapItemCol.CollectionChanged += PlanarMapItemColCollectionChanged;
        }

        /// <summary>
        /// While playing, the timer is stopped during the rebuild and then restarted, or IsPlay is
        /// cleared if no encoders remain.
        /// </summary>
        private void InitData()
        {
           if (_isPlay) PlayTimer.Stop();
            EncoderCol.Clear();
           // RelationEntity is read by reflection, so every entry in the collection must have a
           // public RelationEntity property holding an Entity.
           foreach (Entity entity in _planarMapItemCol.Select(controlData => (Entity) controlData.GetType().GetProperty("RelationEntity").GetValue(controlData, null))) {
              EncoderCol.Add(entity);
           }
           if (!_isPlay) return;
           if (EncoderCol.Count == 0) IsPlay = false;
            else PlayTimer.Start();
        }

        private void PlanarMapItemColCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InitData();
            IsPlayEnable = EncoderCol.Count > 0;
        }

        #region 数据集

        private bool _isPlayEnable;

        public bool IsPlayEnable
        {
            get { return _isPlayEnable; }
            set
            {
                _isPlayEnable = value;
                this.NotifyChange();
            }
        }

        private ControlDataCollection _planarMapItemCol;

        public ControlDataCollection PlanarMapItemCol
        {
            get { return _planarMapItemCol; }
            set
            {
                // The handler is removed from the old collection before the swap; assigning null
                // leaves no handler and skips the rebuild.
                if (_planarMapItemCol != null) _planarMapItemCol.CollectionChanged -= PlanarMapItemColCollectionChanged;
                _planarMapItemCol = value;
                if (_planarMapItemCol == null) return;
                _planarMapItemCol.CollectionChanged += PlanarMapItemColCollectionChanged;
                InitData();
                IsPlayEnable = EncoderCol.Count > 0;
            }
        }

        private ControlData _lpMapItemData;

        public ControlData LpMapItemData
        {
            get { return _lpMapItemData; }
            set
            {
                _lpMapItemData = value;
                this.NotifyChange();
            }
        }

        #endregion

        #region 概要:

       /// <summary>
       /// Each loop window's IsLoopPause is set to the opposite of IsPlay.
       /// </summary>
       protected override void LoopPauseEvent()
        {
            if (VideoWinList.Count > 0)
            {
                for (int i = 0; i < VideoWinList.Count; i++)
                {
                    if (IsPlay)
                    {
                        VideoWinList[i].IsLoopPause = false;
                    }
                    else
                    {
                        VideoWinList[i].IsLoopPause = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only visible windows whose use type is Empty or LoopTest join the loop, and
        /// ContainerCount is set to their number.
        /// </summary>
        protected override void InitPlayContainer()
        {
            VideoWinList.Clear();
            foreach (AVideoWin videoWin in _videoWinOper.ObjectControlS.Cast<AVideoWin>().Where(
                videoWin => (videoWin.VideoWinUseType == VideoWinUseTypes.Empty
                             || videoWin.VideoWinUseType == VideoWinUseTypes.LoopTest)
                            && videoWin.HostVis == Visibility.Visible)) {
               VideoWinList.Add(videoWin);
            }
            ContainerCount = VideoWinList.Count;
        }

        /// <summary>
        /// Picks the current entry from a 1-based playIndex. Example: six entries, playcount 2,
        /// playIndex 4; if the current entry is at index 5 (above 4) the new one is index 4-2=2,
        /// otherwise index 3. An entry not in the collection gives IndexOf -1 and also leads to
        /// index 3.
        /// </summary>
        protected override void AfterOpenLoop(int playcount, int playIndex)
        {
            if (playIndex > 0 && playIndex <= _planarMapItemCol.Count)
            {
                if (LpMapItemData != null)
                {
                    int index = _planarMapItemCol.IndexOf(LpMapItemData);
                    if (index > playIndex) LpMapItemData = _planarMapItemCol[playIndex - playcount];
                    else LpMapItemData = _planarMapItemCol[playIndex - 1];
                }
                else LpMapItemData = _planarMapItemCol[playIndex - 1];
            }
        }

        #endregion


        private ICommand _delLpAllCmd;

        public ICommand DelLpAllCmd
        {
            get { return _delLpAllCmd ?? (_delLpAllCmd = new DelegateCommand(ExDelLpAllCmd)); }
        }
        //删除电子地图巡剔除全部
        private void ExDelLpAllCmd(object sender)
        {
            // Entries are copied before clearing (which itself triggers a rebuild) so their menus
            // can be updated after play stops.
            var controlDatas = _planarMapItemCol.ToList();
            _planarMapItemCol.Clear();
            OnStopCmd();
            foreach (var controlData in controlDatas)
            {
                var planMapData = controlData as PlanarMapData;
                if (planMapData != null)
                {
                    planMapData.ManageExplorerMenu();
                }
                else if (controlData is GISMapData)
                {
                    var gisMapData = controlData as GISMapData;
                    gisMapData.IsInLPList = false;
                    gisMapData.ManageMultiContextMenu();
                }
            }
        }

        /// <summary>
        /// For one entity: true only for an online or operable Encoder not yet in the collection.
        /// For a list: true when the number of online or operable entries already present differs
        /// from the list length; e.g. three entities with two already present gives 2 != 3, so
        /// true.
        /// </summary>
        public bool AddTest(object param)
        {
            #region 从树里面拖过来的:

            var entity = param as Entity;
            if (entity != null)
            {
                return entity.EntityType == EntityTypes.Encoder && (entity.IsOnLine || entity.IsAllowOperate)
                           && !_planarMapItemCol.Contains((param as ObjectControl).RelationObject);
            }
            #endregion

            #region 从中心布控计划拖过来的:

            var ctr = param as IList;
            if (ctr != null)
            {
                var item1 = ctr.Cast<Entity>();
                var list = item1.Where(item => (item.IsOnLine || item.IsAllowOperate)
                                               && _planarMapItemCol.Contains(item.RelationObject)).ToList();
                var newList = ctr;
                return list.Count != newList.Count;
            }
            #endregion

            return false;
        }

        /// <summary>
        /// The tree path does not check for duplicates itself, while the list path skips entries
        /// already present; single GIS entries get the single context menu, list entries the multi
        /// one.
        /// </summary>
        public void AddItem(object param) {
            #region 从树里面拖过来的:

            var entity = param as Entity;
            if (entity != null)
            {
                if (entity.EntityType == EntityTypes.Encoder && (entity.IsOnLine || entity.IsAllowOperate))
                {
                    var controlData = (ControlData)(param as ObjectControl).RelationObject;
                    _planarMapItemCol.Add(controlData);
                    if (controlData is GISMapData)
                    {
                        var gisMapData = controlData as GISMapData;
                        gisMapData.IsInLPList = true;
                        gisMapData.ManageSingeContextMenu();
                    }
                    else if (controlData is PlanarMapData)
                    {
                        var planarMapData = controlData as PlanarMapData;

                        planarMapData.ManageExplorerMenu();
                    }
                }
            }
            #endregion

            #region 从中心布控计划拖过来的:

            else if (param is IList)
            {
                foreach (Entity item in (IList)param)
                {
                    if ((item.IsOnLine || item.IsAllowOperate)
                        && !_planarMapItemCol.Contains(item.RelationObject))
                    {
                        var controlData = (ControlData)(item.RelationObject);
                        _planarMapItemCol.Add(controlData);
                        if (controlData is GISMapData)
                        {
                            var gisMapData = controlData as GISMapData;
                            gisMapData.IsInLPList = true;
                            gisMapData.ManageMultiContextMenu();
                        }
                        else if (controlData is PlanarMapData)
                        {
                            var planarMapData = controlData as PlanarMapData;

                            planarMapData.ManageExplorerMenu();
                        }
                    }
                }
            }
            #endregion

            // With more than five entries play is only started if stopped; with one to five it is
            // stopped and restarted. Example: going from five to six entries while playing
            // continues without a restart.
            if (_planarMapItemCol.Count <= 0) return;
            if (_planarMapItemCol.Count > 5)
            {
                if (!_isPlay) IsPlay = true;
            }
            else
            {
                StopPlay();
                IsPlay = true;
            }
          
        }
    }
}
