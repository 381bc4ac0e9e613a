/*
 * Builds and maintains the right-click menu for one video window as a list of menu-item data
 * objects in the inherited ObjectControlS collection. Assigning VideoWinUseType clears that list
 * and refills it on the UI dispatcher, choosing a group of Add… helpers by the window's use type.
 * Each helper appends items bound to commands on the related VideoWin, its encoder, its DGZoom and
 * OSD objects, or to private handlers here. Several items are kept in fields and exposed read-only
 * so their checked and enabled state can be reached. The handlers switch the window between live
 * and recorded video, and move the window's OSD between drawing modes.
 */
using System;
using System.Windows;
using Xceed.Wpf.Toolkit;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.VideoShare; 
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// Derives from OperatorControl, whose ObjectControlS collection (written here as
    /// _objectControlS inside the helpers) holds the top-level menu entries.
    /// </summary>
    public class VideoWinMenuControl : OperatorControl
    {
        #region  属性
        /// <summary>
        /// 关联的视频窗口
        /// </summary>
        private readonly VideoWin _relationVideoWin; 
        /// <summary>
        /// 视频窗口用途
        /// </summary>
        private VideoWinUseTypes _videoWinUseType;
        /// <summary>
        /// 视频窗口用途，设置后重建菜单
        /// </summary>
        public VideoWinUseTypes VideoWinUseType
        {
            // Write-only property: there is no getter, so the current use type can only be read
            // through the private field inside this class.
            set
            {
                // Stored before the rebuild because InitMenuData and AddSendTVWallMenu branch on
                // the field.
                _videoWinUseType = value; 
                // Every assignment rebuilds the menu, even when the same value is set again. Items
                // in the rebuilt sections are new instances, while fields for sections not added
                // under the new use type keep the objects from an earlier build, or null if never
                // built.
                InitMenuData();
            }
        } 
        #endregion

        #region 菜单项
        /// <summary>
        /// 关闭其它菜单项
        /// </summary>
        private NormalMenuItemControlData _closeOtherMenu;
        /// <summary>
        /// 关闭其它菜单项
        /// </summary>
        public NormalMenuItemControlData CloseOtherMenu
        { get { return _closeOtherMenu; } }
        /// <summary>
        /// 菜单分割线
        /// </summary>
        private readonly SeparatorControlData _menuSeparator = new SeparatorControlData();
        /// <summary>
        /// 3D控制菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _ptz3DMenu;
        /// <summary>
        /// 3D控制菜单项
        /// </summary>
        public IsCheckedMenuItemControlData PTZ3DMenu
        { get { return _ptz3DMenu; } }

        /// <summary>
        /// 关注点菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _interestPointMenu;
        /// <summary>
        /// 关注点菜单项
        /// </summary>
        public IsCheckedMenuItemControlData InterestPointMenu
        { get { return _interestPointMenu; } }

        /// <summary>
        /// 多目标跟踪菜单项
        /// </summary>
        private IsCheckedMenuItemControlData multitargettrackingMenu;
        /// <summary>
        /// 多目标跟踪菜单项
        /// </summary>
        public IsCheckedMenuItemControlData MultiTargettrackingMenu
        { get { return multitargettrackingMenu; } }
        /// <summary>
        /// 单目标跟踪菜单项
        /// </summary>
        private IsCheckedMenuItemControlData singletargettrackingMenu;
        /// <summary>
        /// 单目标跟踪菜单项
        /// </summary>
        public IsCheckedMenuItemControlData SingleTargettrackingMenu
        { get { return singletargettrackingMenu; } }
        /// <summary>
        /// 手动跟踪菜单项
        /// </summary>
        private IsCheckedMenuItemControlData handletargettrackingMenu;
        /// <summary>
        /// 手动跟踪菜单项
        /// </summary>
        public IsCheckedMenuItemControlData HandleTargettrackingMenu
        { get { return handletargettrackingMenu; } }
        /// <summary>
        /// 本窗体数字放大菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _selfDGZoomMenu;
        /// <summary>
        /// 本窗体数字放大菜单项
        /// </summary>
        public IsCheckedMenuItemControlData SelfDGzoomMenu
        { get { return _selfDGZoomMenu; } }
        /// <summary>
        /// 其它窗体数字放大菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _otherDGZoomMenu;
        /// <summary>
        /// 其它窗体数字放大菜单项
        /// </summary>
        public IsCheckedMenuItemControlData OtherDGZoomMenu
        { get { return _otherDGZoomMenu; } }
        /// <summary>
        /// 数字放大调节菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _dgZoomSetMenu;
        /// <summary>
        /// 数字放大调节菜单项
        /// </summary>
        public IsCheckedMenuItemControlData DGZoomSetMenu
        { get { return _dgZoomSetMenu; } }
        /// <summary>
        /// 数字放大关闭菜单项
        /// </summary>
        private NormalMenuItemControlData _dgZoomCloseMenu;
        /// <summary>
        /// 数字放大关闭菜单项
        /// </summary>
        public NormalMenuItemControlData DGZoomCloseMenu
        { get { return _dgZoomCloseMenu; } }
        /// <summary>
        /// 标记菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _markMenu;
        /// <summary>
        /// 标记菜单项
        /// </summary>
        public IsCheckedMenuItemControlData MarkMenu
        { get { return _markMenu; } }
        /// <summary>
        /// 线条标记菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _lineMarkMenu;
        /// <summary>
        /// 线条标记菜单项
        /// </summary>
        public IsCheckedMenuItemControlData LineMarkMenu
        { get { return _lineMarkMenu; } }
        /// <summary>
        /// 矩形标记菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _rectMarkMenu;
        /// <summary>
        /// 矩形标记菜单项
        /// </summary>
        public IsCheckedMenuItemControlData RectMarkMenu
        { get { return _rectMarkMenu; } }
        /// <summary>
        /// 圆形标记菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _roundMarkMenu;
        /// <summary>
        /// 圆形标记菜单项
        /// </summary>
        public IsCheckedMenuItemControlData RoundMarkMenu
        { get { return _roundMarkMenu; } }
        /// <summary>
        /// 字符标记菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _textMarkMenu;
        /// <summary>
        /// 字符标记菜单项
        /// </summary>
        public IsCheckedMenuItemControlData TextMarkMenu
        { get { return _textMarkMenu; } }
        /// <summary>
        /// 标记清除菜单项
        /// </summary>
        private NormalMenuItemControlData _markCleanMenu;
        /// <summary>
        /// 标记清除菜单项
        /// </summary>
        public NormalMenuItemControlData MarkCleanMenu
        { get { return _markCleanMenu; } }
        /// <summary>
        /// 标记图形设置菜单项
        /// </summary>
        private IsCheckedMenuItemControlData _markSetMenu;
        /// <summary>
        /// 标记图形设置菜单项
        /// </summary>
        public IsCheckedMenuItemControlData MarkSetMenu
        { get { return _markSetMenu; } }
        #endregion

        /// <summary>
        /// 构造菜单
        /// </summary>
        public VideoWinMenuControl(VideoWin videoWin)
        {
            // The window is kept for the object's lifetime. The menu helpers dereference it and
            // its RelationEncoder, DGZoom and OSD while building, so it is needed before
            // VideoWinUseType is first assigned.
            _relationVideoWin = videoWin;
        }
        /// <summary>
        /// 初始化菜单项
        /// </summary>
        private void InitMenuData()
        {
            // Dispatcher.Invoke runs the rebuild synchronously on the WPF UI thread, so the setter
            // may be called from another thread and returns only after the list has been refilled.
            Application.Current.Dispatcher.Invoke((System.Action)(() =>
            {
                // Clearing first means a rebuild never appends to the previous menu. A use type
                // matching none of the branches below leaves the menu empty.
                ObjectControlS.Clear();
                // Live use types, including their F and Sub variants, get the fullest menu: close
                // items, encoder info, capture and frame tag, the switch to playback, TV wall,
                // preset and cruise, 3D PTZ, digital zoom and marks.
                if (_videoWinUseType == VideoWinUseTypes.RealTime ||
                    _videoWinUseType == VideoWinUseTypes.LoopTest ||
                    _videoWinUseType == VideoWinUseTypes.RealTimeF ||
                    _videoWinUseType == VideoWinUseTypes.LoopTestF ||
                    _videoWinUseType == VideoWinUseTypes.RealTimeSub)
                {
                    // Each helper appends, so the order of these calls is the order of the entries
                    // in the menu.
                    AddCloseMenu();
                    AddCloseOtherMenu();
                    AddEntityInfoMenu();
                    AddCaptureMenu();
                    AddFrameTagMenu();
                    // Adds a separator, then adds the switch-to-playback item only if the user has
                    // record-playback rights.
                    AddRealTimeMenu();
                    AddSendTVWallMenu();
                    AddPresetCuriseMenu();
                    AddPTZ3DMenu();
                    AddDGZoomMenu();
                    AddMarkMenu();
                }
                else if (_videoWinUseType == VideoWinUseTypes.ServerRecord ||
                         _videoWinUseType == VideoWinUseTypes.ServerRecordF)
                {
                    // Server playback uses the switch back to live video instead of the switch to
                    // playback, and has no preset, cruise or 3D PTZ items.
                    AddCloseMenu();
                    AddCloseOtherMenu();
                    AddEntityInfoMenu();
                    AddCaptureMenu();
                    AddFrameTagMenu();
                    AddPlaybackMenu();
                    AddSendTVWallMenu();
                    AddDGZoomMenu();
                    AddMarkMenu();
                }
                else if (_videoWinUseType == VideoWinUseTypes.LocalRecord)
                {
                    // Local recordings get no encoder info, no frame tag and no live/playback
                    // switch. AddSendTVWallMenu also returns early for this use type, so no TV
                    // wall item appears.
                    AddCloseMenu();
                    AddCloseOtherMenu();
                    AddCaptureMenu();
                    AddSendTVWallMenu();
                    AddDGZoomMenu();
                    AddMarkMenu();
                }
                else if (_videoWinUseType == VideoWinUseTypes.DGZoom)
                {
                    // A digital-zoom window offers only Close.
                    AddCloseMenu();
                }
            }));
        }
        /// <summary>
        /// 添加关闭菜单项
        /// </summary>
        private void AddCloseMenu()
        {
            // A fresh item on every build, not kept in a field. It can be reached afterwards only
            // through the collection.
            var closeMenu = new NormalMenuItemControlData
            {
                ControlImageKey = "RightClose",
                ControlName = "关闭",
                ControlCommand = _relationVideoWin.CloseCmd
            };
            _objectControlS.Add(closeMenu);
        }
        /// <summary>
        /// 添加关闭其它菜单项
        /// </summary>
        private void AddCloseOtherMenu()
        {
            // Kept in a field and exposed through CloseOtherMenu. It is replaced on each rebuild,
            // which sets up the live, server and local playback menus.
            _closeOtherMenu = new NormalMenuItemControlData
            {
                ControlName = "关闭其它",
                ControlCommand = _relationVideoWin.CloseOtherCmd
            };
            _objectControlS.Add(_closeOtherMenu);
        }
        /// <summary>
        /// 添加编码器信息菜单
        /// </summary>
        private void AddEntityInfoMenu()
        {
            // Adds the item exposed by the encoder's RTEncoderCtrl as EntityInfoMenu instead of
            // building one here.
            _objectControlS.Add(_relationVideoWin.RelationEncoder.RTEncoderCtrl.EntityInfoMenu);
        }
        /// <summary>
        /// 添加抓拍菜单项
        /// </summary>
        private void AddCaptureMenu()
        {
            // The separator opens the capture group. The single _menuSeparator instance is reused
            // everywhere it appears, at top level and inside submenus.
            _objectControlS.Add(_menuSeparator);
            var capture = new NormalMenuItemControlData
            {
                ControlImageKey = "RightCapture",
                ControlName = "抓拍",
                ControlCommand = _relationVideoWin.CaptureCmd
            };
            _objectControlS.Add(capture);
        }

        /// <summary>
        /// Appended directly after the capture item and shares its "RightCapture" image key. It
        /// invokes the window's AddFrameTagCmd.
        /// </summary>
        private void AddFrameTagMenu()
        {
            var frameTag = new NormalMenuItemControlData
            {
                ControlImageKey="RightCapture",
                ControlName = "添加帧标记",
                ControlCommand = _relationVideoWin.AddFrameTagCmd
            };
            _objectControlS.Add(frameTag);
        }

        /// <summary>
        /// 添加实时视频菜单项
        /// </summary>
        private void AddRealTimeMenu()
        {
            // The separator is added before the permission check, so a user without playback
            // rights still gets this separator.
            _objectControlS.Add(_menuSeparator);
            // IsPlayRecord gates everything that follows. Without it, the interest-point item is
            // skipped as well.
            if (!GlobalBinding.Instance.AccessOper.IsPlayRecord) return;
            var realToRecord = new NormalMenuItemControlData
            {
                ControlName = "切换到历史回放",
                ControlCommand = new DelegateCommand(param => ExRealToRecordCmd())
            };
            _objectControlS.Add(realToRecord);
            // The interest-point item is added only when the encoder's ObjName contains "fy".
            // string.Contains is an ordinal, case-sensitive match, so "FY" does not qualify.
            if (_relationVideoWin.RelationEncoder.EntityItem.ObjName.Contains("fy"))
            {
                // ExSetInteresterPoint reads IsChecked through InterestPointMenu, which returns
                // this field, so that handler depends on this item having been built.
                _interestPointMenu = new IsCheckedMenuItemControlData()
                {
                    ControlName = "设置关注点(复眼相机)",
                    HandleString = "InterestPointmenu",
                    ControlCommand = new DelegateCommand(p => ExSetInteresterPoint())
                };
                _objectControlS.Add(_interestPointMenu);
            }
        }
        /// <summary>
        /// 添加视频回放菜单项
        /// </summary>
        private void AddPlaybackMenu()
        {
            // As in AddRealTimeMenu, the separator comes before the rights check.
            _objectControlS.Add(_menuSeparator);
            // The IsPlayRealTime permission alone decides whether the switch back to live video
            // appears.
            if (!GlobalBinding.Instance.AccessOper.IsPlayRealTime) return;
            var recordToReal = new NormalMenuItemControlData
            {
                ControlName = "切换到实时视频",
                ControlCommand = new DelegateCommand(param => ExRecordToRealCmd())
            };
            _objectControlS.Add(recordToReal);
        }
        /// <summary>
        /// 添加发送至电视墙菜单项
        /// </summary>
        private void AddSendTVWallMenu()
        {
            // Fetches the TV wall module from the main menu. The direct cast throws
            // InvalidCastException if the entry is some other type, and passes null through.
            var tvWallManageCtrl = (TVWallManageContent)GlobalBinding.Instance.BindingInstance.MainMenuOper[ModuleTypes.TVWallManage];
            // Returns when the TV wall module entry is null, or when the window shows a local
            // recording.
            if (tvWallManageCtrl == null || _videoWinUseType == VideoWinUseTypes.LocalRecord) return;//只有电视墙用户可见
            // Also skipped when the TV wall layout has no MultiDecoderOper.
            if (tvWallManageCtrl.TVWallExplorerOper.TVWallLayoutOper.MultiDecoderOper == null) return;
            // The TV wall explorer builds the item for this window. CleanMenuData later asks the
            // module to clean up its layout context menus for the same window.
            _objectControlS.Add(tvWallManageCtrl.TVWallExplorerOper.InitSendTVWallMenuItem(_relationVideoWin));
        }
        /// <summary>
        /// 添加预置点菜单项
        /// </summary>
        private void AddPresetCuriseMenu()
        {
            // All three checks must pass: the user's preset rights, a PTZ-capable encoder, and the
            // user's senior-control rights.
            if (!GlobalBinding.Instance.AccessOper.IsPTZPreset) return;
            if (!_relationVideoWin.RelationEncoder.IsPTZControl) return;
            if (!GlobalBinding.Instance.AccessOper.IsSeniorControl) return;
            _objectControlS.Add(_menuSeparator);
            // Preset and cruise items come from the encoder's RTEncoderCtrl, like the entity info
            // item.
            _objectControlS.Add(_relationVideoWin.RelationEncoder.RTEncoderCtrl.PTZPresetMenu);
            _objectControlS.Add(_relationVideoWin.RelationEncoder.RTEncoderCtrl.CruiseDataMenu);
        }
        /// <summary>
        /// 添加3D云台控制菜单
        /// </summary>
        private void AddPTZ3DMenu()
        {
            // Needs both the user's PTZ rights and a PTZ-capable encoder. Otherwise no separator
            // is added and _ptz3DMenu keeps its previous value.
            if (!GlobalBinding.Instance.AccessOper.IsPTZControl) return;
            if (!_relationVideoWin.RelationEncoder.IsPTZControl) return;
            _objectControlS.Add(_menuSeparator);
            // ExPTZ3DCmd decides what to do from PTZ3DMenu.IsChecked, which reads this field.
            _ptz3DMenu = new IsCheckedMenuItemControlData
            {
                ControlName = "3D云台控制",
                HandleString = "PTZ3Dmenu",
                ControlCommand = new DelegateCommand(p => ExPTZ3DCmd())
            };
            _objectControlS.Add(_ptz3DMenu);
        }

        /// <summary>
        /// 添加目标跟踪菜单
        /// </summary>
        private void AddTargettrackingMenu()  
        {
            // Gated exactly like the 3D PTZ item: the user's PTZ rights and a PTZ-capable encoder.
            if (!GlobalBinding.Instance.AccessOper.IsPTZControl) return;
            if (!_relationVideoWin.RelationEncoder.IsPTZControl) return;
            _objectControlS.Add(_menuSeparator);
            // The parent item has no command. The three tracking modes are placed in its own
            // ObjectControlS and form a submenu.
            var targettrackingMenu = new NormalMenuItemControlData
            {
                ControlImageKey = "targettrackingSource",
                ControlName = "目标跟踪",
            };
            _objectControlS.Add(targettrackingMenu);
            // Each lambda reads its item's IsChecked when the command runs, not when it is built.
            // It passes that state with the matching PTZ3DTypes value to TargetTracking.
            multitargettrackingMenu = new IsCheckedMenuItemControlData
            {
                ControlName = "多目标跟踪",
                HandleString = "multitargettrackingMenu",
                ControlCommand = new DelegateCommand(p => TargetTracking(PTZ3DTypes.MulitTargetTrack, multitargettrackingMenu.IsChecked))
            };
            targettrackingMenu.ObjectControlS.Add(multitargettrackingMenu);

             singletargettrackingMenu = new IsCheckedMenuItemControlData
             {
                 ControlName = "单目标跟踪",
                 HandleString = "singletargettrackingMenu",
                 ControlCommand = new DelegateCommand(p => TargetTracking(PTZ3DTypes.SingleTargetTrack, singletargettrackingMenu.IsChecked))
             };
            targettrackingMenu.ObjectControlS.Add(singletargettrackingMenu);

             handletargettrackingMenu = new IsCheckedMenuItemControlData
             {
                 ControlName = "手动跟踪",
                 HandleString = "handletargettrackingMenu",
                 ControlCommand = new DelegateCommand(p => TargetTracking(PTZ3DTypes.HandleTargetTrack, handletargettrackingMenu.IsChecked))
             };
            targettrackingMenu.ObjectControlS.Add(handletargettrackingMenu);
        }

        /// <summary>
        /// 添加数字放大菜单项
        /// </summary>
        private void AddDGZoomMenu()
        {
            // Builds a digital zoom submenu: self zoom, separator, zoom in another window, adjust,
            // separator, reset. All four items are bound to commands on the window's DGZoom.
            _objectControlS.Add(_menuSeparator);
            var dgZoomMenu = new NormalMenuItemControlData
            {
                ControlImageKey = "RightDGZoomSource",
                ControlName = "数字放大",
            };
            _objectControlS.Add(dgZoomMenu);
            _selfDGZoomMenu = new IsCheckedMenuItemControlData
            {
                ControlImageKey = "RightSelfDGZoomSource",
                ControlName = "当前窗体放大",
                HandleString = "RightSelfDGZoom",
                ControlCommand = _relationVideoWin.DGZoom.SelfDGZoomCmd
            };
            dgZoomMenu.ObjectControlS.Add(_selfDGZoomMenu);
            dgZoomMenu.ObjectControlS.Add(_menuSeparator);
            _otherDGZoomMenu = new IsCheckedMenuItemControlData
            {
                ControlImageKey = "RightOtherDGZoomSource",
                ControlName = "其它窗体放大",
                HandleString = "RightOtherDGZoom",
                ControlCommand = _relationVideoWin.DGZoom.OtherDGZoomCmd
            };
            dgZoomMenu.ObjectControlS.Add(_otherDGZoomMenu);
            // Starts disabled, as does the reset item below. Both are exposed through
            // DGZoomSetMenu and DGZoomCloseMenu, so their IsEnabled can be changed from there.
            _dgZoomSetMenu = new IsCheckedMenuItemControlData
            {
                ControlName = "数字放大调节",
                HandleString = "RightDGZoomSet",
                ControlCommand = _relationVideoWin.DGZoom.DGZoomSetCmd,
                IsEnabled = false
            };
            dgZoomMenu.ObjectControlS.Add(_dgZoomSetMenu);
            dgZoomMenu.ObjectControlS.Add(_menuSeparator);
            _dgZoomCloseMenu = new NormalMenuItemControlData
            {
                ControlName = "重设数字放大",
                HandleString = "RightDGZoomClose",
                ControlCommand = _relationVideoWin.DGZoom.DGZoomCloseCmd,
                IsEnabled = false
            };
            dgZoomMenu.ObjectControlS.Add(_dgZoomCloseMenu);
        }

        /// <summary>
        /// 添加标记菜单项
        /// </summary>
        private void AddMarkMenu()
        {
            var markColMenu = new NormalMenuItemControlData
            {
                ControlImageKey = "RightMarkColSource",
                ControlName = "图像标注"
            };
            // The main mark toggle takes its name and tooltip from
            // ControlNameTempKey/ControlToolTipTempKey, while the shape items below use
            // ControlNameKey/ControlToolTipKey. Its command is the window's OSD.VideoMark.MarkCmd.
            _markMenu = new IsCheckedMenuItemControlData
            {
                ControlImageKey = "RightMarkSource",
                ControlNameTempKey = "VideoMarkTip",
                ControlCommand = _relationVideoWin.OSD.VideoMark.MarkCmd,
                ControlToolTipTempKey="VideoMarkTip"
            };
            markColMenu.ObjectControlS.Add(_markMenu);
            markColMenu.ObjectControlS.Add(_menuSeparator);
            // Line marking starts checked, which makes it the default shape. The left margin of 20
            // indents each shape item under the mark toggle.
            _lineMarkMenu = new IsCheckedMenuItemControlData
            {
                ControlImageKey = "RightLineMarkSource",
                ControlNameKey = "LineMarkTip",
                HandleString = "RightLineMark",
                Margin = new Thickness(20, 0, 0, 0),
                IsChecked = true,
                ControlToolTipKey="LineMarkTip",
                ControlCommand = new DelegateCommand(param => ExMarkTypeCmd(OSDUseTypes.MarkLine))
            };
            markColMenu.ObjectControlS.Add(_lineMarkMenu);
            // Each shape item calls ExMarkTypeCmd with its own OSDUseTypes value. That method
            // clears all four shape items and then checks only the chosen one.
            _rectMarkMenu = new IsCheckedMenuItemControlData
            {
                ControlImageKey = "RightRectMarkSource",
                ControlNameKey = "RectMarkTip",
                HandleString = "RightRectMark",
                Margin = new Thickness(20, 0, 0, 0),
                ControlToolTipKey = "RectMarkTip",
                ControlCommand = new DelegateCommand(param => ExMarkTypeCmd(OSDUseTypes.MarkRect))
            };
            markColMenu.ObjectControlS.Add(_rectMarkMenu);
            _roundMarkMenu = new IsCheckedMenuItemControlData
            {
                ControlImageKey = "RightRoundMarkSource",
                ControlNameKey = "RoundMarkTip",
                HandleString = "RightRoundMark",
                Margin = new Thickness(20, 0, 0, 0),
                ControlToolTipKey = "RoundMarkTip",
                ControlCommand = new DelegateCommand(param => ExMarkTypeCmd(OSDUseTypes.MarkRound))
            };
            // Text marking passes OSDUseTypes.MarkText, the last case handled in ExMarkTypeCmd.
            _textMarkMenu = new IsCheckedMenuItemControlData
            {
                ControlImageKey = "RightTextMarkSource",
                ControlNameKey = "TextMarkTip",
                HandleString = "RightTextMark",
                Margin = new Thickness(20, 0, 0, 0),
                ControlToolTipKey = "TextMarkTip",
                ControlCommand = new DelegateCommand(param => ExMarkTypeCmd(OSDUseTypes.MarkText))
            };
            markColMenu.ObjectControlS.Add(_textMarkMenu);
            markColMenu.ObjectControlS.Add(_menuSeparator);
            // Clear and settings both start disabled. They are bound to the MarkCleanCmd and
            // MarkSetCmd commands of the window's OSD.VideoMark.
            _markCleanMenu = new NormalMenuItemControlData
            {
                ControlNameKey = "CleanMarkTip",
                HandleString = "RightCleanMark",
                IsEnabled = false,
                ControlToolTipKey = "CleanMarkTip",
                ControlCommand = _relationVideoWin.OSD.VideoMark.MarkCleanCmd
            };
            markColMenu.ObjectControlS.Add(_markCleanMenu);
            _markSetMenu = new IsCheckedMenuItemControlData
            {
                ControlNameKey = "MarkSetTip",
                HandleString = "RightMarkSet",
                IsEnabled = false,
                ControlToolTipKey = "MarkSetTip",
                ControlCommand = _relationVideoWin.OSD.VideoMark.MarkSetCmd
            };
            markColMenu.ObjectControlS.Add(_markSetMenu);
        }

        #region 实时回放切换
        /// <summary>
        /// 实时回放切换
        /// </summary>
        private void ExRealToRecordCmd()
        {
            // Queries server recordings for this encoder from ten minutes ago to one day ahead, as
            // "yyyy-MM-dd HH:mm:ss" strings. Called at 14:30, the range runs from 14:20 today to
            // 14:30 tomorrow.
            var serverRecordOper = new ServerRecordOperator(_relationVideoWin.RelationEncoder, true)
            {
                BeginDateTime = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss"),
                EndDateTime = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss"),
            };
            // The handler is attached before the query starts, so completion is observed. The
            // handler detaches itself when it runs.
            serverRecordOper.QueryComplatedEvent += OperQueryComplatedEvent;
            serverRecordOper.OnQueryRecordCmd();
        }

        /// <summary>
        /// Completion handler for the query started in ExRealToRecordCmd. The sender must be that
        /// ServerRecordOperator, because it is cast directly. The work is marshalled to the UI
        /// thread since it opens video and may show a message box.
        /// </summary>
        private void OperQueryComplatedEvent(object sender , EventArgs e)
        {
            Application.Current.Dispatcher.Invoke((System.Action)(() =>
            {
                var serverRecordOper = (ServerRecordOperator)sender;
                // Detaches first, so this operator cannot invoke the handler again for a later
                // completion.
                serverRecordOper.QueryComplatedEvent -= OperQueryComplatedEvent;
                // An empty result list means no recordings in the queried range. The user gets a
                // message and the window stays live.
                if (serverRecordOper.ObjectControlS.Count == 0)
                    Xceed.Wpf.Toolkit.MessageBox.Show("该摄像头无对应录像！");
                else
                {
                    // Reopens this same window with the query result in ServerRecord mode.
                    _relationVideoWin.OpenVideoWin(serverRecordOper, VideoWinUseTypes.ServerRecord);
                    // Restores the lock state saved in IsLockTemp after reopening.
                    _relationVideoWin.IsLock = _relationVideoWin.IsLockTemp;
                    var playbackCtrl = _relationVideoWin.VideoPlayCtrl as PlaybackControl;
                    if (playbackCtrl != null)
                    {
                        // When the playback timeline starts earlier than ten minutes ago, the play
                        // position moves to now minus ten minutes. With recordings from 09:00 and
                        // the reply handled at 14:30, playback begins at 14:20. DateTime.Now is
                        // read again here, so the cutoff is slightly later than the query's start.
                        if (playbackCtrl.TimePlayCtrl.TimePlayCtrlItem.BeginPlayTime < DateTime.Now.AddMinutes(-10))
                            playbackCtrl.TimePlayCtrl.PlayTime = DateTime.Now.AddMinutes(-10);
                    }
                }
            }));
        }
        /// <summary>
        /// 回放实时切换
        /// </summary>
        private void ExRecordToRealCmd()
        {
            // Encoders with favorites data reopen as RealTimeF, all others as RealTime. These are
            // the favorite and plain live variants that InitMenuData distinguishes.
            if (_relationVideoWin.RelationEncoder.FavoritesData != null)
            {
                _relationVideoWin.OpenVideoWin(_relationVideoWin.RelationEncoder, VideoWinUseTypes.RealTimeF);
            }
            else
            {
                _relationVideoWin.OpenVideoWin(_relationVideoWin.RelationEncoder, VideoWinUseTypes.RealTime);
            }
            // Restores the lock state saved in IsLockTemp, as in the switch to playback.
            _relationVideoWin.IsLock = _relationVideoWin.IsLockTemp;
        }
        #endregion

        #region 其它菜单
        /// <summary>
        /// Checked switches the OSD into InterestPoint drawing with the design shown. Unchecked
        /// resets it to Empty with drawing and design off. Unlike the 3D mode, it does not close
        /// digital zoom or marking first.
        /// </summary>
        private void ExSetInteresterPoint()
        {
            if (InterestPointMenu.IsChecked)
            {
                _relationVideoWin.OSD.OSDUseType = OSDUseTypes.InterestPoint;
                _relationVideoWin.OSD.IsDraw = true;
                _relationVideoWin.OSD.IsShowDesign = true;
            }
            else
            {
                _relationVideoWin.OSD.OSDUseType = OSDUseTypes.Empty;
                _relationVideoWin.OSD.IsDraw = false;
                _relationVideoWin.OSD.IsShowDesign = false;
            }
        }
        /// <summary>
        /// 3D云台控制
        /// </summary>
        private void ExPTZ3DCmd()
        {
            if (PTZ3DMenu.IsChecked)
            {
                // Digital zoom and marking are closed first, so the OSD is used only for drawing
                // the 3D PTZ rectangle.
                _relationVideoWin.DGZoom.CloseDGZoomWin();
                _relationVideoWin.OSD.VideoMark.CloseMark();
                _relationVideoWin.OSD.OSDUseType = OSDUseTypes.PTZ3DRect;
                _relationVideoWin.OSD.IsDraw = true;
                _relationVideoWin.OSD.IsShowDesign = true;
            }
            else
            {
                // Unchecking returns the OSD to Empty and stops drawing. Zoom and marks closed
                // when the mode started stay closed.
                _relationVideoWin.OSD.OSDUseType = OSDUseTypes.Empty;
                _relationVideoWin.OSD.IsDraw = false;
                _relationVideoWin.OSD.IsShowDesign = false;
            }
        }

        /// <summary>
        /// 3D云台控制
        /// </summary>
        private void ControlPTZ3DCmd(bool IsChecked)
        {
            // Same steps as ExPTZ3DCmd, but the on/off state comes from the parameter instead of
            // PTZ3DMenu. TargetTracking calls it this way.
            if (IsChecked)
            {
                _relationVideoWin.DGZoom.CloseDGZoomWin();
                _relationVideoWin.OSD.VideoMark.CloseMark();
                _relationVideoWin.OSD.OSDUseType = OSDUseTypes.PTZ3DRect;
                _relationVideoWin.OSD.IsDraw = true;
                _relationVideoWin.OSD.IsShowDesign = true;
            }
            else
            {
                _relationVideoWin.OSD.OSDUseType = OSDUseTypes.Empty;
                _relationVideoWin.OSD.IsDraw = false;
                _relationVideoWin.OSD.IsShowDesign = false;
            }
        }
        /// <summary>
        /// 图形设置切换
        /// </summary>
        private void ExMarkTypeCmd(OSDUseTypes type)
        {
            // All four shape items are cleared, then only the chosen one is checked. A type
            // outside the four cases leaves none checked.
            _lineMarkMenu.IsChecked = false;
            _rectMarkMenu.IsChecked = false;
            _roundMarkMenu.IsChecked = false;
            _textMarkMenu.IsChecked = false;
            switch (type)
            {
                case OSDUseTypes.MarkLine:
                    _lineMarkMenu.IsChecked = true;
                    break;
                case OSDUseTypes.MarkRect:
                    _rectMarkMenu.IsChecked = true;
                    break;
                case OSDUseTypes.MarkRound:
                    _roundMarkMenu.IsChecked = true;
                    break;
                case OSDUseTypes.MarkText:
                    _textMarkMenu.IsChecked = true;
                    break;
            }
            // The OSD switches to the new shape only when the MarkMenu reached through the
            // window's MenuDatasManage is checked and OSD is not null. Otherwise only the menu
            // selection changes.
            if (_relationVideoWin.MenuDatasManage.MarkMenu.IsChecked && _relationVideoWin.OSD != null)
            {
                _relationVideoWin.OSD.OSDUseType = type;
            }
        }

        /// <summary>
        /// Releases this window's menu: the TV wall module removes its layout context menus for the
        /// window, then the list is cleared on the UI thread.
        /// </summary>
        public void CleanMenuData()
        {
            // Same module lookup and direct cast as in AddSendTVWallMenu.
            var ctrl = (TVWallManageContent)GlobalBinding.Instance.BindingInstance.MainMenuOper[ModuleTypes.TVWallManage];
            if (ctrl!=null&&ctrl.TVWallExplorerOper  != null)
                ctrl.CleanLayoutContextMenus(_relationVideoWin);
            try
            {
                // Application.Current can be null, for example once the application has shut down.
                // In that case the clear is skipped.
                if (Application.Current != null)
                    Application.Current.Dispatcher.Invoke(new System.Action(() => ObjectControlS.Clear()));
            }
            catch (Exception exp)
            {
                // When the clear fails, the caught exception is thrown again inside a second
                // UI-thread Invoke, provided Application.Current still exists.
                if (Application.Current != null)
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        throw exp;
                    }));
            }

        }

        //目标跟踪
        private void TargetTracking(PTZ3DTypes type, bool isCheck)
        {

            // Unchecking any tracking item only turns off the 3D OSD mode. The PTZ control is not
            // called.
            if (!isCheck)
            {
                ControlPTZ3DCmd(false);
            }
            else
            {
                // Checking one mode unchecks the other two, so at most one tracking item stays
                // checked.
                switch (type)
                {
                    case PTZ3DTypes.MulitTargetTrack:
                        SingleTargettrackingMenu.IsChecked = false;
                        HandleTargettrackingMenu.IsChecked = false;
                        break;
                    case PTZ3DTypes.SingleTargetTrack:
                        MultiTargettrackingMenu.IsChecked = false;
                        HandleTargettrackingMenu.IsChecked = false;
                        break;
                    case PTZ3DTypes.HandleTargetTrack:
                        MultiTargettrackingMenu.IsChecked = false;
                        SingleTargettrackingMenu.IsChecked = false;
                        break;
                }

                // The PTZ control is created on first use from the encoder's EncoderCtrl.PTZCtrl.
                // It is stored on RTEncoderCtrl and reused by later calls.
                if (_relationVideoWin.RelationEncoder.RTEncoderCtrl.PTZControl == null)
                    _relationVideoWin.RelationEncoder.RTEncoderCtrl.PTZControl = new PTZControl(_relationVideoWin.RelationEncoder.EntityItem.EncoderCtrl.PTZCtrl);
                // A newly constructed MOSDRect is passed; no coordinates are set on it here.
                Model.ISDK.MOSDRect MOSDRect = new Model.ISDK.MOSDRect();

                // Sends the tracking mode and rectangle to the PTZ control, then puts the OSD into
                // 3D rectangle mode, which closes digital zoom and marking.
                _relationVideoWin.RelationEncoder.RTEncoderCtrl.PTZControl.TargetTracking(type, MOSDRect);
                ControlPTZ3DCmd(true);
            }
        }
        #endregion
    }
}
