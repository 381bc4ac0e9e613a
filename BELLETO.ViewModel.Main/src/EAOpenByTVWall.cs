/*
 * Sends a camera to a TV wall pane. Before the edit window opens, InitTVWallData copies the TV
 * wall module's layouts into a two-level tree of layout and pane entries, with CurrentObject
 * marking the choice at each level. That choice starts from the saved handles. ConfigTestAdd
 * stores the current encoder and the chosen pane's layout handle, channel handle and screen index
 * into MEAOpenByTVWall, then requires both handles to be set. TestAdd checks the saved values
 * only.
 */
using System;
using BELLETO.Model.Data;
using System.Windows;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    [Serializable]
    public class EAOpenByTVWall : AAction
    {
        #region 构造函数
        /// <summary>构造函数</summary>
        public EAOpenByTVWall(MLinkRule linkRule, MAAction action)
            : base(linkRule, action)
        {
            GroupName = "电视墙";
        }
        #endregion

        #region 属性
        private MEAOpenByTVWall ActionObject
        {
            get
            {
                return (MEAOpenByTVWall)_actionItem;
            }
        }

        /// <summary>
        /// Stays null until InitTVWallData finds at least one layout; ConfigTestAdd then sees no
        /// pane and keeps the saved handles.
        /// </summary>
        private EATVWallLayoutManage _tvWallLayoutM;
        /// <summary>电视墙布局管理</summary>
        public EATVWallLayoutManage TVWallLayoutM
        {
            get { return _tvWallLayoutM; }
            set
            {
                _tvWallLayoutM = value;
                NotifyChange();
            }
        }
        #endregion

        public override Boolean ConfigTestAdd(Boolean isPre = false)
        {
            if (!TestCurrentEntity(isPre))
            {
                return false;
            }
            // The encoder is stored before the pane checks, so a later failure still leaves the
            // new target in the model.
            AddEntityListSingle();
            EATVWallLayoutData selectedLayout = null;
            if (_tvWallLayoutM != null)
            {
                selectedLayout = (EATVWallLayoutData)_tvWallLayoutM.CurrentObject;
            }
            EAScreenData selectedScreen = null;
            if (selectedLayout != null)
            {
                selectedScreen = (EAScreenData)selectedLayout.CurrentObject;
            }
            // A pre-check writes nothing, so only handles already saved are validated; a null at
            // either tree level also leaves them as saved.
            if (!isPre && selectedScreen != null)
            {
                ActionObject.LayoutHandleStr = selectedScreen.LayoutHandleStr;
                ActionObject.ChannelHandleStr = selectedScreen.ChannelHandleStr;
                ActionObject.ScreenIndex = selectedScreen.ScreenIndex;
            }
            // Only the two handles are checked; screen index 0 is valid for single-decoder panes.
            if (String.IsNullOrEmpty(ActionObject.LayoutHandleStr))
            {
                String head = isPre ? String.Format("【{0}】", ControlName) : "";
                String msg = String.Format("{0}{1}!", head, "请选择电视墙布局");
                MessageBox.Show(msg);
                return false;
            }
            if (String.IsNullOrEmpty(ActionObject.ChannelHandleStr))
            {
                String head = isPre ? String.Format("【{0}】", ControlName) : "";
                String msg = String.Format("{0}{1}!", head, "请选择电视墙窗格");
                MessageBox.Show(msg);
                return false;
            }
            return true;
        }
        public override Boolean TestAdd(Boolean isPre = false)
        {
            // Model-only version of ConfigTestAdd: requires a saved target and both handles.
            if (!TestCurrentEntityParam(isPre))
            {
                return false;
            }
            if (String.IsNullOrEmpty(ActionObject.LayoutHandleStr))
            {
                String head = isPre ? String.Format("【{0}】", ControlName) : "";
                String msg = String.Format("{0}{1}!", head, "请选择电视墙布局");
                MessageBox.Show(msg);
                return false;
            }
            if (String.IsNullOrEmpty(ActionObject.ChannelHandleStr))
            {
                String head = isPre ? String.Format("【{0}】", ControlName) : "";
                String msg = String.Format("{0}{1}!", head, "请选择电视墙窗格");
                MessageBox.Show(msg);
                return false;
            }
            return true;
        }
        public void InitTVWallData()
        {
            // Rebuilds from the main menu's TV wall manage module; if that module is absent or has
            // no layouts, _tvWallLayoutM keeps its previous value.
            TVWallManageContent tvWallManager = GlobalBinding.Instance.BindingInstance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
            if (tvWallManager != null)
            {
                TVWallLayoutOperator tvWallOperator = tvWallManager.TVWallExplorerOper.TVWallLayoutOper;
                if (tvWallOperator.ObjectControlS.Count <= 0)
                {
                    return;
                }
                _tvWallLayoutM = new EATVWallLayoutManage();
                Boolean isLayoutSelected = false;
                foreach (TVWallLayout layout in tvWallOperator.ObjectControlS)
                {
                    EATVWallLayoutData vmLayout = new EATVWallLayoutData
                    {
                        ControlName = layout.LayoutName,
                        HandleString = layout.HandleString
                    };
                    _tvWallLayoutM.ObjectControlS.Add(vmLayout);
                    // A layout matching the saved handle becomes current, and isLayoutSelected
                    // stays set for the remaining layouts.
                    if (vmLayout.HandleString == ActionObject.LayoutHandleStr)
                    {
                        _tvWallLayoutM.CurrentObject = vmLayout;
                        isLayoutSelected = true;
                    }
                    Boolean isScreenSelected = false;
                    foreach (TVWallScreen screen in layout.ObjectControlS)
                    {
                        // A single-decoder pane yields one entry with screen index 0.
                        if (screen.ScreenType == TVWallScreenTypes.Decoder)
                        {
                            EAScreenData vmScreen = new EAScreenData
                            {
                                ControlName = screen.Name,
                                LayoutHandleStr = layout.HandleString,
                                ChannelHandleStr = screen.HandleString,
                                ScreenIndex = 0
                            };
                            vmLayout.ObjectControlS.Add(vmScreen);
                            // A pane becomes current only when its channel handle and screen index
                            // both match the saved values.
                            if (isLayoutSelected && vmScreen.ChannelHandleStr == ActionObject.ChannelHandleStr
                                && vmScreen.ScreenIndex == ActionObject.ScreenIndex)
                            {
                                vmLayout.CurrentObject = vmScreen;
                                isScreenSelected = true;
                            }
                        }
                        else if (screen.ScreenType == TVWallScreenTypes.MultiDecord)
                        {
                            // A multi-decoder pane yields one entry per visible video screen,
                            // named with a 1-based number: LayoutIndex 2 and ScreenIndex 0 give
                            // "屏幕2--->1".
                            foreach (VideoScreen videoScreen in screen.ObjectControlS)
                            {
                                if (videoScreen.HostVis == Visibility.Visible)
                                {
                                    EAScreenData vmScreen = new EAScreenData
                                    {
                                        ControlName = "屏幕" + screen.LayoutIndex + "--->" + (videoScreen.ScreenIndex + 1),
                                        LayoutHandleStr = layout.HandleString,
                                        ChannelHandleStr = screen.HandleString,
                                        ScreenIndex = videoScreen.ScreenIndex
                                    };
                                    vmLayout.ObjectControlS.Add(vmScreen);
                                    if (isLayoutSelected && vmScreen.ChannelHandleStr == ActionObject.ChannelHandleStr
                                        && vmScreen.ScreenIndex == ActionObject.ScreenIndex)
                                    {
                                        vmLayout.CurrentObject = vmScreen;
                                        isScreenSelected = true;
                                    }
                                }
                            }
                        }
                        // Checked after every pane: until a match is found, the layout's first
                        // entry is current, and a later match replaces it.
                        if (!isScreenSelected && vmLayout.ObjectControlS.Count > 0)
                        {
                            vmLayout.CurrentObject = vmLayout.ObjectControlS[0];
                        }
                    }
                }
                // With no saved layout found, the first layout becomes current, so ConfigTestAdd
                // has a default pane to store.
                if (!isLayoutSelected && _tvWallLayoutM.ObjectControlS.Count > 0)
                {
                    _tvWallLayoutM.CurrentObject = _tvWallLayoutM.ObjectControlS[0];
                }
            }
        }
    }
    /// <summary>
    /// Root node of the layout tree; its children are EATVWallLayoutData items.
    /// </summary>
    public class EATVWallLayoutManage : ObjectControl
    {
        public EATVWallLayoutManage()
        {
        }
    }
    /// <summary>
    /// Layout node whose children are EAScreenData panes.
    /// </summary>
    public class EATVWallLayoutData : ObjectControl
    {
        public EATVWallLayoutData()
        {
        }
    }
    /// <summary>
    /// Pane entry whose three values ConfigTestAdd copies into the model.
    /// </summary>
    public class EAScreenData : ObjectControl
    {
        #region 数据
        /// <summary>
        /// Writing these public fields directly skips the change notification the properties raise.
        /// </summary>
        public String _layoutHandleStr;
        public String _channelHandleStr;
        public Int32 _screenIndex;
        public String LayoutHandleStr
        {
            get { return _layoutHandleStr; }
            set
            {
                _layoutHandleStr = value;
                NotifyChange();
            }
        }
        public String ChannelHandleStr
        {
            get { return _channelHandleStr; }
            set
            {
                _channelHandleStr = value;
                NotifyChange();
            }
        }
        public Int32 ScreenIndex
        {
            get { return _screenIndex; }
            set
            {
                _screenIndex = value;
                NotifyChange();
            }
        }
        #endregion
        #region 构造函数
        public EAScreenData()
        {
        }
        #endregion
    }
}
