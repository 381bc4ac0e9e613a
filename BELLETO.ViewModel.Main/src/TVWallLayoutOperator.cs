/*
 * Holds the TV wall layouts from MTVWallLayoutAssist as TVWallLayout children, in either Explorer
 * or Config mode. In Explorer mode it listens for decoder status and screen refresh events. It
 * also keeps a static map from "send to TV wall" menu items to their video windows and fills their
 * submenus from the current layout. In Config mode a single EditObject holds the layout being
 * added or edited, and EditTest blocks further add or edit commands while that object is not in
 * browse state. Decoder deletions arrive through MDDelectedNotify, which updates every layout,
 * saves, and rebuilds the edit copy.
 */
using System;
using System.Linq;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using System.Collections.Generic;
using BELLETO.Model.Data;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using Event = BELLETO.Model.Common.GlobalManager;

namespace BELLETO.ViewModel.Main
{
    public class TVWallLayoutOperator : ConfigControl
    {
        private readonly MTVWallLayoutAssist _tvWallLayoutA;
        private readonly ContentModels _contentModel;
        private EntityOperator _decoderOper;
        private MultiDecoderOperator _multiDecoderOper;
        private ConfigControl _editObject;
        public EntityOperator DecoderOper
        {
            get
            {
                // Created on first access and reused after that.
                return _decoderOper ?? (_decoderOper = new EntityOperator(BELLETO.Model.ISDK.EntityTypes.Decoder));
            }
        }
        public MultiDecoderOperator MultiDecoderOper
        {
            get
            {
                // Created lazily in Explorer mode and sharing this operator's layout data.
                return _multiDecoderOper ?? (_multiDecoderOper = new MultiDecoderOperator(ContentModels.Explorer, _tvWallLayoutA));
            }
        }
        /// <summary>
        /// Set to true at the end of InitData and back to false in CleanData.
        /// </summary>
        public bool IsIniFinsh = false;
        public TVWallLayoutOperator(MTVWallLayoutAssist tvWallLayoutA, ContentModels model)
        {
            _tvWallLayoutA = tvWallLayoutA;
            _contentModel = model;
            // The backing field is written directly before InitData, so this initial value raises
            // no change notification.
            _isEnabled = false;
            InitData();
        }

        /// <summary>
        /// Explorer layouts are built with a reference to this operator, while Config layouts get
        /// the data assist and this operator as parent. In both modes the CurrentObjectChanged
        /// handler is attached before base initialization runs.
        /// </summary>
        protected sealed override void InitData()
        {
            switch (_contentModel)
            {
                case ContentModels.Explorer:
                    foreach (var mItem in _tvWallLayoutA.TVWallLayoutList)
                    {
                        ObjectControlS.Add(new TVWallLayout(mItem, this));
                    }
                    // The menu is enabled only when at least one layout exists; for example, zero
                    // stored layouts leave it disabled.
                    IsEnabled = (ObjectControlS.Count > 0); //没有任何布局的时候屏蔽菜单		
                    // The command switches the owning content out of explorer view by setting
                    // IsExplorer to false on the relation object's own relation object.
                    _controlCommand = new DelegateCommand((param) => { ((ContentData)RelationObject.RelationObject).IsExplorer = false; });
                    // The Contains check stops a second subscription if InitData runs again.
                    if (!GlobalManager.EventAggreator.GetEvent<DecoderStatusChangedEvent>().Contains(OnDecoderStatusChanged))
                        GlobalManager.EventAggreator.GetEvent<DecoderStatusChangedEvent>().Subscribe(OnDecoderStatusChanged);

                    // RefreshContextEvent is static, so removing the handler before adding it
                    // keeps at most one copy of this instance's handler attached.
                    BELLETO.ViewModel.Main.TVWallScreen.RefreshContextEvent -= OnRefreshContext;
                    BELLETO.ViewModel.Main.TVWallScreen.RefreshContextEvent += OnRefreshContext;
                    break;
                case ContentModels.Config:
                    foreach (var mItem in _tvWallLayoutA.TVWallLayoutList)
                    {
                        ObjectControlS.Add(new TVWallLayout(mItem, _tvWallLayoutA) { ParentObject = this });
                    }
                    break;
            }
            CurrentObjectChanged += TVWallLayoutOperatorCurrentObjectChanged;
            base.InitData();
            IsIniFinsh = true;
        }

        /// <summary>
        /// In Explorer mode, selecting a layout re-applies its selected screen's relation
        /// selection. In Config mode, EditObject follows the current object only while nothing is
        /// being edited. When the object is unchanged, or an add or edit is in progress, the method
        /// returns early and sends no change notification.
        /// </summary>
        private void TVWallLayoutOperatorCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            switch (_contentModel)
            {
                case ContentModels.Explorer:
                    {
                        var tmpItem = e.NewValue as TVWallLayout;
                        if (tmpItem != null)
                        {
                            if (tmpItem.SelectedVideoScreen != null)
                                tmpItem.SelectedVideoScreen.SetRelationSelected();
                        }
                        break;
                    }
                case ContentModels.Config:
                    if (_editObject == _currentObject) return;
                    if (_editObject != null && _editObject.ConfigType != ConfigStatusTypes.InBrowser) return;
                    _editObject = _currentObject as ConfigControl;
                    break;
            }
            NotifyChange();
        }

        public ConfigControl EditObject
        {
            get { return _editObject; }
            set
            {
                _editObject =  value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 作特殊命令时重载此方法
        /// </summary>
        protected override void ExAddCommand()
        {
            // A layout is not added to the stored list here. It only becomes EditObject in InAdd
            // state, and saving it is left to the layout itself.
            if (!EditTest()) return;
            var strFree = ConfigHepler.GetFreeName(_tvWallLayoutA.TVWallLayoutList, "布局");
            if (!InputRegex.RegexInputData(RegexType.Common, strFree))
            {
                MessageBox.Show("布局名称不能包含特殊字符!");
                return;
            }
            var info = new MTVWallLayout { Name = strFree };
            var mLayout = new TVWallLayout(info, _tvWallLayoutA) { ParentObject = this, ConfigType = ConfigStatusTypes.InAdd };
            EditObject = mLayout;
            IsEnabled = true;
        }

        protected override void ExEditCommand()
        {
            if (!EditTest()) return;
            var item = _currentObject as TVWallLayout;
            string strFree = ConfigHepler.GetFreeName(_tvWallLayoutA.TVWallLayoutList, "布局");
            if (!InputRegex.RegexInputData(RegexType.Common, strFree))
            {
                MessageBox.Show("名称不能包含特殊字符。");
                return;
            }
            if (item != null)
            {
                // The edit works on a deep copy and reports back through the original's
                // EditObjectNotified handler. Disabling the original makes ExDelCommand skip it
                // while it is being edited.
                var mLayout = item.TVWallLayoutItem.DeepCopy();//复制一份数据源,防止修改不保存
                var mItem = new TVWallLayout(mLayout, _tvWallLayoutA) { ParentObject = this, ConfigType = ConfigStatusTypes.InEdit };
                mItem.ObjectNotified += item.EditObjectNotified; //修改完成后通知
                EditObject = mItem;
                IsEnabled = true;
                item.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns false and shows a warning while EditObject is in add or edit state; a null
        /// EditObject or one in browse state passes.
        /// </summary>
        private bool EditTest()
        {
            if (_editObject != null && _editObject.ConfigType != ConfigStatusTypes.InBrowser)
            {
                MessageBox.Show("目前处于编辑状态，请保存或取消后再执行其他操作！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Disabled layouts, which are the ones currently being edited, are skipped. The file is
        /// saved even when nothing was selected.
        /// </summary>
        protected override void ExDelCommand()
        {
            var selectDatas = GetSelectList();

            if (selectDatas != null)
            {
                foreach (TVWallLayout t in selectDatas)
                {
                    if (!t.IsEnabled) continue;
                    DelectObject(t);
                    _tvWallLayoutA.TVWallLayoutList.Remove(t.TVWallLayoutItem);
                }
            }
            _tvWallLayoutA.SaveData();
        }
        /// <summary>
        /// 清空时要清空对象和数据
        /// </summary>
        public override void CleanData()
        {
            // Each layout is cleaned and the static refresh handler is detached, but the layouts
            // remain in ObjectControlS.
            foreach (TVWallLayout t in ObjectControlS)
            {
                t.CleanData();
            }
            BELLETO.ViewModel.Main.TVWallScreen.RefreshContextEvent -= OnRefreshContext;
            IsIniFinsh = false;
        }

        private void OnRefreshContext()
        {
            // Passing false means the menus are always rebuilt, as long as a layout is current.
            this.RefreshLayoutContextMenus(false);
        }
        /// <summary>
        /// 获取空闲屏幕（解码器解码通道）
        /// </summary>
        /// <returns></returns>
        public VideoScreen GetFreeScreen()
        {
            // Returns null when the current object is not a layout.
            var tmpl = _currentObject as TVWallLayout;
            if (tmpl != null)
                return tmpl.GetFreeScreen();
            return null;
        }
        /// <summary>
        /// 关闭视频（一个解码器对象关闭解码，解码器绑定的视频就会全部关闭）
        /// </summary>
        /// <param name="obj"></param>
        public void CloseByObject(object obj)
        {
            // Every layout is asked to close screens bound to the object, not just the current
            // one.
            foreach (TVWallLayout t in ObjectControlS)
            {
                t.CloseByObject(obj);
            }
        }

        public void CloseAllPlayScreen()
        {
            foreach (TVWallLayout t in ObjectControlS)
            {
                t.CloseAllPlayScreen();
            }
        }
        /// <summary>
        /// 自动分配大窗口（自动增加电视墙）
        /// </summary>
        public void AutoSetWinCount()
        {
            var ctl = _currentObject as TVWallLayout;
            if (ctl != null)
                ctl.AutoSetWinCount();
        }

        /// <summary>
        /// 鼠标拖拽通道到电视墙
        /// </summary>
        /// <param name="channelSource"></param>
        public void AddChannelData(object channelSource)
        {
            // This uses EditObject rather than the current object, so a drop only works while a
            // layout is loaded for editing.
            var layoutCtl = EditObject as TVWallLayout;
            if (layoutCtl != null)
                layoutCtl.MouseAddChannel(channelSource);
            else
            {
                MessageBox.Show("当前无可用布局，请添加");
            }
        }

        /// <summary>
        /// 解码器删除时通知布局
        /// </summary>
        /// <param name="info"></param>
        public void MDDelectedNotify(MultiDecoder info)
        {
            // Every layout removes the deleted decoder and the data is saved before the edit copy
            // is rebuilt. A layout in edit state is recopied from the current layout's saved data,
            // and the notify handler moves from the old copy to the new one. In any other state,
            // including InAdd, EditObject is replaced by the current object.
            foreach (TVWallLayout t in ObjectControlS)
            {
                t.MDDelectedNotify(info);
            }
            _tvWallLayoutA.SaveData();
            if (_editObject != null && _editObject.ConfigType == ConfigStatusTypes.InEdit)
            {
                var t = _currentObject as TVWallLayout;
                if (t != null)
                {
                    var mLayout = t.TVWallLayoutItem.DeepCopy();        //复制一份数据源,防止修改不保存
                    var mItem = new TVWallLayout(mLayout, _tvWallLayoutA) { ParentObject = this, ConfigType = ConfigStatusTypes.InEdit };
                    mItem.ObjectNotified += t.EditObjectNotified; //修改完成后通知
                    _editObject.ObjectNotified -= t.EditObjectNotified;
                    EditObject = mItem;
                }
            }
            else
                EditObject = _currentObject as ConfigControl;
        }

        public void SetVideoScreenSelect(object relationObj)
        {
            var objControl = _currentObject as TVWallLayout;
            if (objControl != null)
            {
                objControl.SetVideoScreenSelect(relationObj);
            }
        }

        public void InitLayoutContextMenus(NormalMenuItemControlData sendTVWallMenuItem, VideoWin videoWin)
        {
            // Dictionary.Add throws if the same menu item is registered twice.
            LayoutMenuDic.Add(sendTVWallMenuItem, videoWin);
            if (this.CurrentObject != null)
            {
                ((TVWallLayout)this.CurrentObject).InitLayoutContextMenus(sendTVWallMenuItem, videoWin);
                // The menu item is enabled only if the current layout gave it at least one
                // sub-item.
                if (sendTVWallMenuItem.ObjectControlS.Count == 0)
                    sendTVWallMenuItem.IsEnabled = false;
                else if (sendTVWallMenuItem.ObjectControlS.Count > 0)
                    sendTVWallMenuItem.IsEnabled = true;
            }
            else
            {
                // With no current layout, the item keeps its default caption and stays disabled.
                sendTVWallMenuItem.ControlName = "发送到电视墙";
                sendTVWallMenuItem.IsEnabled = false;
            }
        }

        public void RefreshLayoutContextMenus(bool sub)
        {
            var obj = this.CurrentObject as TVWallLayout;
            // A true sub argument or no current layout leaves every registered menu unchanged.
            if (obj == null || sub)
                return;
            foreach (var item in LayoutMenuDic)
            {
                obj.InitLayoutContextMenus(item.Key, item.Value);
                if (item.Key.ObjectControlS.Count == 0)
                    item.Key.IsEnabled = false;
                else if (item.Key.ObjectControlS.Count > 0)
                    item.Key.IsEnabled = true;
            }
        }

        public void CleanLayoutContextMenus(VideoWin videoWin)
        {

            // The keys are copied into a list first, because removing entries while enumerating
            // the dictionary would throw.
            var sendTVWallMenuItemLists = (from keyValuePair in LayoutMenuDic where keyValuePair.Value == videoWin select keyValuePair.Key).ToList();
            foreach (var sendTVWallMenuItemList in sendTVWallMenuItemLists)
            {
                LayoutMenuDic.Remove(sendTVWallMenuItemList);
            }
        }

        /// <summary>
        /// With no current layout, every registered item is reset to the default caption and
        /// disabled. Otherwise an item is disabled when the layout has no screens. Each sub-item is
        /// shown only if some screen's ObjName equals its channel's HandleString; for example,
        /// screens named A and B show channel B and hide channel C. Hidden sub-items still take up
        /// their place in the menu.
        /// </summary>
        public void CleanLayoutContextMenus()
        {
            var obj = this.CurrentObject as TVWallLayout;
            if (obj == null)
            {
                foreach (var item in LayoutMenuDic)
                {
                    item.Key.ControlName = "发送到电视墙";
                    item.Key.IsEnabled = false;
                }
            }
            else
            {
                var MDList = obj.TVWallLayoutItem.TVWallScreenList;
                foreach (var item in LayoutMenuDic)
                {
                    if (MDList.Count == 0)
                    {
                        item.Key.IsEnabled = false;
                        continue;
                    }
                    foreach (NormalMenuItemControlData a in item.Key.ObjectControlS)
                    {
                        var handleString = ((MDChannel)a.RelationObject).HandleString;
                        if (MDList.Exists(x => x.ObjName == handleString))
                        {
                            a.ControlVis = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            a.ControlVis = System.Windows.Visibility.Hidden;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The map is static, so registrations are shared by all instances and outlive them.
        /// Entries are removed only through CleanLayoutContextMenus(videoWin).
        /// </summary>
        private static readonly Dictionary<NormalMenuItemControlData, VideoWin> LayoutMenuDic = new Dictionary<NormalMenuItemControlData, VideoWin>();

        /// <summary>
        /// Forwards the same status value as a UI event.
        /// </summary>
        private void OnDecoderStatusChanged(bool value)
        {
            GlobalManager.EventAggreator.GetEvent<UIDecoderStatusChangedEvent>().Publish(value);
        }
    }
}
