/*
 * Manages the multi-decoder entries stored in an XML configuration file and wraps each one in a
 * MultiDecoder child view model. The constructor loads the file through MMultiDecoderDataAssist,
 * then InitData builds one child per stored entry. Search, add and edit each build a MultiDecoder
 * in add or edit state and publish ShowWindowWithCtlEvent to open a configuration window bound to
 * it. Deletion cleans each selected child, removes its data entry, tells the TV wall layout
 * operator and then saves the file.
 */
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using Xceed.Wpf.Toolkit;
using System.Collections.Generic;
using System.Windows;
using Event = BELLETO.Model.Common.GlobalManager;

namespace BELLETO.ViewModel.Main
{
    public class MultiDecoderOperator : ConfigControl
    {
        private readonly MMultiDecoderDataAssist _multiDecoderDataA;
        private readonly ContentModels _contentModel;
        private readonly MTVWallLayoutAssist _tvWallLayoutA;

        /// <summary>
        /// _contentModel must be assigned before InitData runs, because InitData switches on it to
        /// decide which children and commands to create.
        /// </summary>
        public MultiDecoderOperator(ContentModels model, MTVWallLayoutAssist tvWallLayoutA)
        {
            _contentModel = model;
            var path = GlobalMethod.GetConfigFilename(@"TVWallManage\TVWallMultiDecoderInfo.xml");
            _multiDecoderDataA = new MMultiDecoderDataAssist(path);
            _tvWallLayoutA = tvWallLayoutA;
            InitData();
        }

        /// <summary>
        /// Both modes create every child in InBrowser state, and only Config mode installs the
        /// control command that opens the device search. Any other ContentModels value adds no
        /// children.
        /// </summary>
        protected sealed override void InitData()
        {
            switch (_contentModel)
            {
                case ContentModels.Explorer:
                    foreach (var mItem in _multiDecoderDataA.MultiDecoderDataList)
                    {
                        // 浏览时也连接解码器并载入其通道（通道由刷新线程生成，并发布MultiDecoderStateChangedEvent供电视墙屏幕取用）
                        ObjectControlS.Add(new MultiDecoder(mItem, _multiDecoderDataA, _tvWallLayoutA, ConfigStatusTypes.InBrowser) { ParentObject = this });
                    }
                    break;
                case ContentModels.Config:
                    foreach (var mItem in _multiDecoderDataA.MultiDecoderDataList)
                    {
                        ObjectControlS.Add(new MultiDecoder(mItem, _multiDecoderDataA, _tvWallLayoutA, ConfigStatusTypes.InBrowser)
                        {
                            ParentObject = this
                        });
                    }
                    _controlCommand = new DelegateCommand((param) => ExControlCommand());
                    break;
            }
            base.InitData();
        }

        /// <summary>
        /// The IsConfigSucceed flag is read right after publishing, so the outcome only counts if
        /// the search window has finished by the time Publish returns.
        /// </summary>
        protected void ExControlCommand()
        {
            //搜索解码器
            var devSearchCtl = new DeviceSearchControl(BELLETO.Model.ISDK.DeviceTypes.MD);
            var win = new WindowData
            {
                WinName = "万解设备搜索",
                RefStr = "DeviceSearchCtl",
                DataContext = devSearchCtl
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(win);
            if (devSearchCtl.IsConfigSucceed)
            {
                var devItem = devSearchCtl.CurrentObject as Device;
                if (devItem != null)
                {
                    var info = new MMultiDecoderData
                    {
                        IPAddress = devItem.DeviceIP,
                        Port = devItem.DevicePort,
                    };
                    // MDType is set only when the configured SDK assembly name matches this exact
                    // string; otherwise the new entry keeps its default type.
                    if (GlobalVMData.MDSDKAssemblyName == "BELLETO.Model.WELSANIX")
                    {
                        info.MDType = MDTypes.BestV5;
                    }
                    // The MultiDecoder built with the single-argument constructor is only used to
                    // take its MultiDecoderDataItem and pass it on to AddMDInfo.
                    var item = new MultiDecoder(info);
                    AddMDInfo(item.MultiDecoderDataItem);
                }
            }
        }

        /// <summary>
        /// 标准的添加方法，如果需要作特殊命令重载
        /// </summary>
        protected override void ExAddCommand()
        {
            var info = new MMultiDecoderData();
            AddMDInfo(info);
        }

        /// <summary>
        /// Every new entry gets a free name based on the existing list, and its child is created in
        /// InAdd state. The child becomes CurrentObject only if the configuration window reports
        /// success.
        /// </summary>
        private void AddMDInfo(MMultiDecoderData mMultiDecoderInfo)
        {
            mMultiDecoderInfo.Name = ConfigHepler.GetFreeName(_multiDecoderDataA.MultiDecoderDataList, "万解");
            var md = new MultiDecoder(mMultiDecoderInfo, _multiDecoderDataA, _tvWallLayoutA, ConfigStatusTypes.InAdd)
            {
                ParentObject = this
            };
            var win = new WindowData
            {
                WinName = "万解配置",
                RefStr = "MultiDecoderConfigCtl",
                DataContext = md
            };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(win);
            if (md.IsConfigSucceed)
                CurrentObject = md;
        }

        /// <summary>
        /// The window edits a deep copy, so cancelling leaves the original data untouched. Saved
        /// changes reach the original through its EditObjectNotified handler.
        /// </summary>
        protected override void ExEditCommand()
        {
            var item = _currentObject as MultiDecoder;
            if (item != null)
            {
                item.CleanData();
                var info = item.MultiDecoderDataItem.DeepCopy(); //复制一份数据源,防止修改不保存
                var md = new MultiDecoder(info, _multiDecoderDataA, _tvWallLayoutA, ConfigStatusTypes.InEdit) { ParentObject = this };
                md.ObjectNotified += item.EditObjectNotified;
                var win = new WindowData
                {
                    WinName = "万解配置",
                    RefStr = "MultiDecoderConfigCtl",
                    DataContext = md
                };
                GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(win);
            }
        }

        protected override void ExDelCommand()
        {
            OnDelCommand();
        } 

        /// <summary>
        /// When childObj is null, as it is from ExDelCommand, GetSelectList decides what is
        /// deleted. SaveData runs even when nothing was selected.
        /// </summary>
        public void OnDelCommand(MultiDecoder childObj = null)
        {
            var selectDatas = GetSelectList(childObj);
            if (selectDatas != null)
            {
                foreach (MultiDecoder t in selectDatas)
                {
                    t.CleanData();
                    DelectObject(t);
                    // Removing the data entry keeps the saved file and later free-name lookups
                    // from seeing the deleted decoder.
                    _multiDecoderDataA.MultiDecoderDataList.Remove(t.MultiDecoderDataItem);

                    //电视墙删除解码器的通知        
                    var mainDev = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                    // The layouts are notified only when the TV wall module entry in the main menu
                    // is a TVWallManageContent.
                    if (mainDev != null)
                    {
                        mainDev.TVWallConfigOper.TVWallLayoutOper.MDDelectedNotify(t);
                    }
                }
            }
            _multiDecoderDataA.SaveData();
        }

        /// <summary>
        /// Cleans every child and then empties the collection. The data list and the file are not
        /// changed.
        /// </summary>
        public override void CleanData()
        {
            foreach (MultiDecoder t in ObjectControlS)
            {
                t.CleanData();
            }
            ObjectControlS.Clear();
        }
    }
}
