/*
 * Holds the view model for one TV-wall layout. It wraps an MTVWallLayout and builds one
 * TVWallScreen child in ObjectControlS for each screen record. InitData clears and rebuilds those
 * children. The OK command checks the name and sets the thumbnail path. It then renders the PNG on
 * a worker thread that blocks on the UI dispatcher, and a callback either raises the edit
 * notification or adds the layout to the assist list and saves it. Channel additions create a
 * model record and a child view model together. Selection events from the children update
 * SelectedVideoScreen and _currentObject, which the playback helpers and AutoSetWinCount read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Effects;

using BELLETO.Model.Data;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using BELLETO.Model.ISDK;

using WPFCtl.Complex;

using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    /// <summary>  
    ///  操作员视图模型--电视墙布局窗口
    /// </summary>
    public class TVWallLayout : ConfigControl
    {
        #region 成员属性
        /// <summary>
        /// Saved list of layouts. Only the first constructor sets it, so it is null when the
        /// operator constructor is used.
        /// </summary>
        private readonly MTVWallLayoutAssist _tvWallLayoutA;
        private MTVWallLayout _tvWallLayoutItem;
        /// <summary>
        /// Click-added channels are staggered by 20 units per click from this counter; nothing in
        /// this class resets it.
        /// </summary>
        private int _addCount;           //添加TVWallView次数
        /// <summary>
        /// Only the second constructor sets this; when it is non-null, InitData builds children
        /// with the operator instead of the layout.
        /// </summary>
        private readonly TVWallLayoutOperator _tvWallLayoutOper;
        /// <summary>
        /// The highlighted video screen; VMChannelDataCurrentObjectChanged deselects it before
        /// replacing it.
        /// </summary>
        private VideoScreen _selectedVideoScreen;
        private ICommand _closeAllCmd;
        private ICommand _layoutCommand;
        /// <summary>
        /// Round-robin cursor into the visible video screens used by GetFreeScreenEx; it wraps to 0
        /// when it runs past the end.
        /// </summary>
        private int _channelIndex;
        public MTVWallLayout TVWallLayoutItem
        {
            get { return _tvWallLayoutItem; }
        }
        #endregion

        #region 构造函数
        public TVWallLayout(MTVWallLayout tvWallLayoutItem, MTVWallLayoutAssist tvWallLayoutA)
        {
            _tvWallLayoutItem = tvWallLayoutItem;
            _tvWallLayoutA = tvWallLayoutA;
            //路径布局器
            _controlImageKey = "EntityMultiDecoderIcoSource";
            // InitData is a sealed override, so this call from the constructor runs this class's
            // version after both fields are set.
            InitData();
        }
        public TVWallLayout(MTVWallLayout tvWallLayoutItem, TVWallLayoutOperator tvWallLayoutOper)
        {
            _tvWallLayoutItem = tvWallLayoutItem;
            _tvWallLayoutOper = tvWallLayoutOper;
            //路径布局器
            _controlImageKey = "EntityMultiDecoderIcoSource";
            InitData();
        }
        #endregion

        #region 继承方法
        protected sealed override void InitData()
        {
            // Clearing first lets InitData run again after an add or edit: children are rebuilt
            // rather than appended twice.
            ObjectControlS.Clear();
            foreach (MTVWallScreen mTvWall in _tvWallLayoutItem.TVWallScreenList)
            {
                // The child gets the operator when one was supplied; otherwise it gets the layout
                // model.
                TVWallScreen tVWall = _tvWallLayoutOper != null ? new TVWallScreen(mTvWall, _tvWallLayoutOper) : new TVWallScreen(mTvWall, _tvWallLayoutItem);
                tVWall.ParentObject = this;
                tVWall.CurrentObjectChanged += VMChannelDataCurrentObjectChanged;
                ObjectControlS.Add(tVWall);
            }
            // HandleString mirrors the layout name at build time; renaming through LayoutName does
            // not update it until InitData runs again.
            HandleString = _tvWallLayoutItem.Name;
            base.InitData();
        }
        #endregion

        #region 路径布局器属性
        public string LayoutName
        {
            get
            {
                return _tvWallLayoutItem.Name;
            }
            set
            {
                // Writes straight into the model, so the name is changed even if the edit is later
                // cancelled.
                _tvWallLayoutItem.Name = value;
                NotifyChange();
            }


        }

        public ImageSource LayoutThumbnail
        {
            get
            {
                // Every get re-reads the file after calling RemoveImage on the same name, so
                // raising "LayoutThumbnail" after a save makes bindings reload the new PNG.
                string fName = GlobalMethod.GetConfigFilename(_tvWallLayoutItem.ThumbnailPath);
                GlobalMethod.RemoveImage(fName);
                return GlobalMethod.CreateThumbnailBitmapImage(fName, 120);
            }
        }
        public VideoScreen SelectedVideoScreen
        {
            get
            {
                return _selectedVideoScreen;
            }
            set
            {
                _selectedVideoScreen = value;
                NotifyChange();
            }
        }
        #endregion

        #region 路径布局器方法
        // 确定命令（界面提交数据）
        protected override void ExOKCommand()
        {
            // A failed check leaves the model, thumbnail and status untouched.
            if (!TestEditData()) return;
            // The path is set synchronously here, before the background save reads it.
            CreateThumbnail();
            Action aAction = SaveThumbnail;
            // SaveThumbnail runs on a thread-pool thread through the delegate's BeginInvoke, and
            // OnAsyncCallback runs once it returns.
            aAction.BeginInvoke(OnAsyncCallback, aAction);
        }
        internal void CreateThumbnail()
        {
            // For example, a layout named Hall gets the relative path TVWallManage\Hall.png, which
            // GetConfigFilename resolves.
            string fName = string.Format(@"TVWallManage\{0}.png", _tvWallLayoutItem.Name);
            // Runs while ThumbnailPath still holds the old value, so the PNG under a previous name
            // is deleted before the path is replaced.
            DelThumbnail();
            _tvWallLayoutItem.ThumbnailPath = fName;
        }
        internal void SaveThumbnail()
        {
            // Invoke is synchronous. WPF elements must be built on the UI thread, and the worker
            // thread waits here, so OnAsyncCallback only runs after the file is written.
            Application.Current.Dispatcher.Invoke(new Action(SaveThumbnailDispatcher));
        }
        internal void SaveThumbnailDispatcher()
        {
            // An empty layout gets no PNG and loses any old one, but "LayoutThumbnail" is still
            // raised below.
            if (ObjectControlS.Count == 0)
            {
                DelThumbnail();
            }
            else
            {
                string fName = GlobalMethod.GetConfigFilename(_tvWallLayoutItem.ThumbnailPath);
                FrameworkElement aElement = CreateRenderElement();
                if (aElement != null)
                {
                    GlobalMethod.CreatePNGFile(fName, aElement, false);
                }
            }


            NotifyChange("LayoutThumbnail");



        }
        /// <summary>
        /// Builds an off-screen DesignBox with one bordered item per screen at that screen's
        /// position and size. Because the box is not in a visual tree, it is measured and arranged
        /// here by hand before it is rendered.
        /// </summary>
        private FrameworkElement CreateRenderElement()
        {
            double p_Width = 0.0;
            double p_Height = 0.0;
            DesignBox aDesignBox = new DesignBox();
            foreach (TVWallScreen aScreen in ObjectControlS)
            {
                Border bor = new Border()
                {
                    Background = ResourceCom.GetBrush("RightControlBack"),
                    BorderBrush = ResourceCom.GetBrush("TVWallItemBackBrush"),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(5)
                };
                DesignBoxItem item = new DesignBoxItem()
                {
                    Content = bor,
                    PointX = aScreen.PointX,
                    PointY = aScreen.PointY,
                    Width = aScreen.Width,
                    Height = aScreen.Height
                };
                aDesignBox.Items.Add(item);

                // The first screen starts the extent and later screens widen it. For example,
                // screens at (5,5) and (250,5), each 240×240, give an extent of 490×245.
                if (ObjectControlS.IndexOf(aScreen) == 0)
                {
                    p_Width = aScreen.PointX + aScreen.Width;
                    p_Height = aScreen.PointY + aScreen.Height;
                }
                else
                {
                    p_Width = Math.Max(p_Width, aScreen.PointX + aScreen.Width);
                    p_Height = Math.Max(p_Height, aScreen.PointY + aScreen.Height);
                }

            }
            // Adds 25 units of padding per screen. The two screens above give a size of 540×295.
            double aWidth = p_Width + ObjectControlS.Count * 25;
            double aHight = p_Height + ObjectControlS.Count * 25;
            Size size = new Size(aWidth, aHight);
            aDesignBox.Measure(size);
            aDesignBox.Arrange(new Rect(new Point(0, 0), size));
            return aDesignBox;
        }
        private void OnAsyncCallback(IAsyncResult ar)
        {
            try
            {
                // This callback runs on the worker thread, so the status changes are queued onto
                // the dispatcher.
                Application.Current.Dispatcher.BeginInvoke(new Action(OnAsyncCallbackDispatcher));
            }
            catch (Exception ex)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("应用程序异常：" + ex.Message);
            }
        }
        internal void OnAsyncCallbackDispatcher()
        {
            // When editing, the base notification is raised. When adding, the model joins the
            // saved list, this view model joins the parent, the data is saved, the children are
            // rebuilt and this layout becomes current.
            if (ConfigType == ConfigStatusTypes.InEdit)
                OnObjectNotified();
            else if (ConfigType == ConfigStatusTypes.InAdd)
            {
                _tvWallLayoutA.TVWallLayoutList.Add(_tvWallLayoutItem);
                ParentObject.ObjectControlS.Add(this);
                _tvWallLayoutA.SaveData();  //保存数据
                InitData();
                ParentObject.CurrentObject = this;
            }
            // In every status the parent is disabled and this layout returns to NoOperation.
            ParentObject.IsEnabled = false;
            ConfigType = ConfigStatusTypes.NoOperation; //设置状态为无操作模式
        }
        // 修改命令
        protected override void ExMouseDoubleClickCommand()
        {
            ((ConfigControl)ParentObject).EditCommand.Execute(null);
        }

        // 删除命令
        protected override void ExDelCommand()
        {
            // A disabled layout ignores delete. The order is: remove from the parent view, remove
            // the model, save the list, then delete the thumbnail file.
            if (IsEnabled == false )
                return;
            ((ConfigControl)ParentObject).DelectObject(this);
            _tvWallLayoutA.TVWallLayoutList.Remove(_tvWallLayoutItem);
            _tvWallLayoutA.SaveData();  //保存数据
            DelThumbnail();
        }

        private void DelThumbnail()
        {
            // An empty path means no thumbnail was ever assigned, so there is nothing to delete.
            if (!string.IsNullOrEmpty(_tvWallLayoutItem.ThumbnailPath))
            {
                string fName = GlobalMethod.GetConfigFilename(_tvWallLayoutItem.ThumbnailPath);
                if (File.Exists(fName))
                    File.Delete(fName);
            }

        }
        // 取消命令
        protected override void ExCancleCommand()
        {
            // Cancel only restores the parent's state when the parent is a TVWallLayoutOperator.
            // Its current object is re-enabled and becomes the edit object again.
            TVWallLayoutOperator parentObject = ParentObject as TVWallLayoutOperator;
            if (parentObject != null)
            {                
                parentObject.IsEnabled = false;
                if (parentObject.CurrentObject != null)
                {
                    parentObject.CurrentObject.IsEnabled = true;
                }               
                parentObject.EditObject = (ConfigControl)parentObject.CurrentObject;
            }
            ConfigType = ConfigStatusTypes.NoOperation; //设置状态为无操作模式
            base.ExCancleCommand();
        }
        // 刷新数据
        public override void EditObjectNotified(object sender, EventArgs e)
        {
            // The sender is the edited copy. Its model replaces this one at the same list index so
            // the order is kept, and then the list is saved and the children are rebuilt.
            TVWallLayout model = sender as TVWallLayout;
            if (model != null)
            {
                int index = _tvWallLayoutA.TVWallLayoutList.IndexOf(_tvWallLayoutItem);
                _tvWallLayoutA.TVWallLayoutList.Remove(_tvWallLayoutItem);
                _tvWallLayoutA.TVWallLayoutList.Insert(index, model._tvWallLayoutItem);
                _tvWallLayoutItem = model._tvWallLayoutItem;
                _tvWallLayoutA.SaveData();  //保存数据
                IsEnabled = true;
                InitData();
            }
            base.EditObjectNotified(sender, e);
        }
        public override void CleanData()
        {
            // Children are cleaned before the base clean-up runs.
            foreach (TVWallScreen aDat in ObjectControlS)
            {
                aDat.CleanData();
            }
            base.CleanData();
        }
        #endregion

        #region 设置视频播放窗口
        private void VMChannelDataCurrentObjectChanged(object sender, DataChangedArgs e)
        {
            // Only one video screen stays highlighted. _currentObject becomes the TVWallScreen
            // that owns the new selection, which AutoSetWinCount reads.
            if (_selectedVideoScreen != null) _selectedVideoScreen.IsSelected = false;
            SelectedVideoScreen = (VideoScreen)e.NewValue;
            if (_selectedVideoScreen != null)
            {
                _currentObject = _selectedVideoScreen.ParentObject;
                _selectedVideoScreen.SetRelationSelected();
            }
            else
                _currentObject = null;
        }
        #endregion

        #region 关闭视图命令
        public ICommand CloseAllCmd
        {
            get
            {
                // Created on first access and reused afterwards.
                return _closeAllCmd ?? (_closeAllCmd = new DelegateCommand(param => ExCloseAll()));
            }
        }
        private void ExCloseAll()
        {
            MessageBoxResult msr = Xceed.Wpf.Toolkit.MessageBox.Show("是否关闭所有的正在播放的视频？", "提示", 
                MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            // Closing the dialog without answering returns None, which is treated like No.
            if (msr == MessageBoxResult.No || msr == MessageBoxResult.None)
                return;

            foreach (TVWallScreen aScreen in ObjectControlS)
            {
                aScreen.CloseAll();
            }
        }
        #endregion

        #region 布局视图
        public ICommand LayoutCommand
        {
            get
            {
                return _layoutCommand ?? (_layoutCommand =
                    new DelegateCommand(param => ExLayoutCommand(param)));
            }
        }
        private void ExLayoutCommand(Object args)
        {
            // args must be the DesignBox; any other type fails the cast and is reported by the
            // catch below.
            if (args == null)
                return;
            if (_tvWallLayoutItem.TVWallScreenList == null || ObjectControlS == null)
            {
                return;
            }
            if (_tvWallLayoutItem.TVWallScreenList.Count == 0 || ObjectControlS.Count == 0)
            {
                return;
            }
            try
            {
                DesignBox box = (DesignBox)args;
                // 43 units are removed from the designer's actual height before the cells are
                // sized.
                double boxHight = box.ActualHeight - 43;//设计器高度
                double boxWidth = box.ActualWidth;//设计器宽度
                List<MTVWallScreen> list = _tvWallLayoutItem.TVWallScreenList;
                // Screens are placed in LayoutIndex order, not in list order.
                List<MTVWallScreen> orderList = list.OrderBy(x => x.LayoutIndex).ToList();
                int gridSize = 1;
                // Finds the smallest square grid that fits every screen. For example, 5 screens
                // give i = 3, because 4 < 5 ≤ 9.
                for (int i = 1; i < int.MaxValue; i++)
                {
                    if (list.Count <= Math.Pow(i, 2))
                    {
                        gridSize = i;
                        break;
                    }
                }
                // Each cell loses 5 units for the gap. For example, a 600-wide box with a 3×3 grid
                // gives cells 195 wide.
                double width = boxWidth / gridSize - 5;
                double height = boxHight / gridSize - 5;
                // Position i goes to column i % gridSize and row i / gridSize. For example, i = 4
                // in a 3×3 grid lands at X = 195 + 5 = 200 and Y = height + 5.
                for (int i = 0; i < orderList.Count; i++)
                {
                    // The model and its view model get identical geometry so they stay in step.
                    // First throws when no child has the index, and the catch below shows that as
                    // a message.
                    MTVWallScreen screen = list.Find(x => x.LayoutIndex == orderList[i].LayoutIndex);
                    if (screen != null)
                    {
                        screen.Width = width;
                        screen.Height = height;
                        screen.PointX = (i % gridSize) * width + 5;
                        screen.PointY = (i / gridSize) * height + 5;
                    }
                    TVWallScreen tvWallScreen = ((TVWallScreen)ObjectControlS.First(x => ((TVWallScreen)x).LayoutIndex == orderList[i].LayoutIndex));
                    if (tvWallScreen != null)
                    {
                        tvWallScreen.Width = width;
                        tvWallScreen.Height = height;
                        tvWallScreen.PointX = (i % gridSize) * width + 5;
                        tvWallScreen.PointY = (i / gridSize) * height + 5;
                    }
                }
            }
            catch (Exception ex)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("应用程序异常：" + ex.Message);
            }
        }
        #endregion

        #region 新增或取消电视墙通道屏幕
        /// <summary>
        /// Returns true only for an MDChannel or decoder Entity whose ObjName is not already in the
        /// layout. Any other data returns false.
        /// </summary>
        public bool TestAdd(object data)
        {
            if (data is MDChannel)
            {
                MDChannel selectedChl = data as MDChannel;
                return TestContains(selectedChl.TVWallScreenItem.ObjName);
            }
            Entity obj = data as Entity;
            if (obj != null && obj.EntityType == EntityTypes.Decoder)
            {
                return TestContains(obj.EntityItem.ObjName);
            }
            return false;
        }

        private bool TestContains(string handleString)
        {
            // An empty screen list yields true, so the first channel is always accepted.
            return _tvWallLayoutItem.TVWallScreenList.All(mChannelData => mChannelData.ObjName != handleString);
        }
        public void DragAddChannel(object data, Point point)
        {
            // Dragging goes straight to AddChannel, without the edit-state and duplicate checks
            // that MouseAddChannel makes.
            AddChannel(data, point);
        }

        //鼠标点击添加通道
        public void MouseAddChannel(object data)
        {
            if (ConfigType == ConfigStatusTypes.NoOperation)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("当前布局处于禁止编辑状态");
                return;
            }
            if (!TestAdd(data))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("该通道已存在");
                return;
            }
            // The third click uses index 2 and places the channel at (45,45).
            int index = _addCount++;
            int p = index * 20 + 5;
            Point point = new Point(p, p);
            AddChannel(data, point);
        }

        private void AddChannel(object data, Point point)
        {
            // An MDChannel is deep-copied from its screen item. A decoder Entity gets a fresh
            // record. Any other data adds nothing.
            MTVWallScreen mChannelData = null;
            Entity channel = data as Entity;
            if (data is MDChannel)
            {
                MDChannel selectedChl = (MDChannel)data;
                mChannelData = CloneCom.DeepCopy(selectedChl.TVWallScreenItem);
                mChannelData.LayoutName = LayoutName;
                mChannelData.ScreenType = TVWallScreenTypes.MultiDecord;
            }
            else if (channel != null && channel.EntityType == EntityTypes.Decoder)
            {
                mChannelData = new MTVWallScreen();
                mChannelData.Name = channel.EntityItem.Name;
                mChannelData.ObjName = channel.EntityItem.ObjName;
                mChannelData.ChannelPath = channel.EntityItem.NamePath;
                mChannelData.LayoutName = LayoutName;
                mChannelData.ScreenType = TVWallScreenTypes.Decoder;
            }
            if (mChannelData != null)
            {
                mChannelData.Width = 240;
                mChannelData.Height = 240;
                // LayoutIndex is 1-based from the current child count; ExLayoutCommand orders and
                // matches screens by it.
                mChannelData.LayoutIndex = ObjectControlS.Count + 1;
                mChannelData.PointX = point.X;
                mChannelData.PointY = point.Y;

                _tvWallLayoutItem.TVWallScreenList.Add(mChannelData);

                // The new child is always built with the layout model, even when this view model
                // holds an operator.
                TVWallScreen vMChannelData = new TVWallScreen(mChannelData, _tvWallLayoutItem);
                vMChannelData.ParentObject = this;
                vMChannelData.CurrentObjectChanged += VMChannelDataCurrentObjectChanged;
                ObjectControlS.Add(vMChannelData);
            }
        }
        //获取一个空闲可用的显示视图的通道
        public VideoScreen GetFreeScreen()
        {
            // Fallbacks are tried in order: a free screen from any child, then round robin when
            // VideoOpenMode (default "True") is "True", then the selected screen, then the first
            // video screen of the first child.
            foreach (TVWallScreen t in ObjectControlS)
            {
                VideoScreen vScreen = t.GetFreeScreen();
                if (vScreen != null)
                    return vScreen;   //返回可用通道
            }
            if (GlobalManager.ParamM["VideoOpenMode", "True"] == "True")
            {
                return GetFreeScreenEx();
            }
            if (SelectedVideoScreen != null)
                return SelectedVideoScreen;
            if (ObjectControlS.Count == 0) return null;
            // ReSharper disable once PossibleInvalidCastException
            return (VideoScreen)((TVWallScreen)ObjectControlS[0]).ObjectControlS[0];   //返回第一个
        }
        private VideoScreen GetFreeScreenEx()
        {
            // Flattens every child's video screens and keeps only the visible ones. The list is
            // rebuilt on each call, so the cursor counts against the current set.
            var screenList = ObjectControlS.Cast<TVWallScreen>()
                .SelectMany(tvWallScreen => tvWallScreen.ObjectControlS.Cast<VideoScreen>(),
                    (tvWallScreen, videoScreen) => new { tvWallScreen, videoScreen })
                .Where(@t => @t.videoScreen.HostVis == Visibility.Visible)
                .Select(a => a.videoScreen).ToList();
            if (screenList.Count == 0) return null;
            // With 3 visible screens and a cursor of 3, the cursor resets to 0, the first screen
            // is returned and the cursor becomes 1.
            if (_channelIndex >= screenList.Count)
                _channelIndex = 0;
            return screenList[_channelIndex++];
        }
        #endregion

        #region 设置视频窗口被选中
        public void SetVideoScreenSelect(Object relationObj)
        {
            // Stops at the first child that reports a match.
            foreach (TVWallScreen tvScreen in ObjectControlS)
            {
                if (tvScreen.SetVideoScreenSelect(relationObj))
                {
                    break;
                }
            }

        }
        #endregion

        #region 响关闭
        /// <summary>
        /// 响关闭
        /// </summary>
        /// <param name="obj"></param>
        public void CloseByObject(Object obj)
        {
            // Every child gets the close request; unlike selection, the loop does not stop early.
            foreach (TVWallScreen aScreen in ObjectControlS)
            {
                aScreen.CloseByObject(obj);
            }
        }
        public void CloseAllPlayScreen()
        {
            foreach (TVWallScreen aScreen in ObjectControlS)
            {
                aScreen.CloseAll();
            }
        }
        #endregion

        #region 多解码器删除通知
        public void MDDelectedNotify(MultiDecoder info)
        {
            var objectControlSs = new ControlDataCollection();
            // Matching screens are gathered into a separate collection first, so the deletes do
            // not run while ObjectControlS is being enumerated.
            foreach (TVWallScreen channel in ObjectControlS.Cast<TVWallScreen>().Where(channel => channel.TVWallScreenItem.MDHandleString == info.HandleString))
            {
                TVWallScreen screen = channel;
                objectControlSs.Add(screen);
            }
            if (objectControlSs.Count > 0)
            {
                foreach (TVWallScreen aScreen in objectControlSs)
                {
                    aScreen.OnDelCommand();
                }
            }
            // The thumbnail is rendered again in the background with no callback, so the status is
            // not changed.
            Action aAction = SaveThumbnail;
            aAction.BeginInvoke(null, aAction);

        }
        #endregion

        #region  右键菜单
        public void InitLayoutContextMenus(NormalMenuItemControlData sendTVWallMenuItem, VideoWin videoWin)
        {
            // The menu caption names this layout. Its sub-items are cleared, and then each child
            // adds its own entries.
            sendTVWallMenuItem.ControlName = "发送到电视墙(" + LayoutName + ")";
            sendTVWallMenuItem.ObjectControlS.Clear();
            foreach (TVWallScreen aScreen in ObjectControlS)
            {
                aScreen.InitChannelMenuItem(sendTVWallMenuItem, videoWin);
            }
        }
        #endregion

        #region 自动生成并添加路径布局视图窗口
        // 自动设置当前仅多屏解码器时，自动设置窗口分割显示
        public void AutoSetWinCount()
        {
            // This only acts when the current object is a TVWallScreen. The early return leads to
            // the same place as falling through.
            TVWallScreen parentObject = _currentObject as TVWallScreen;
            if (parentObject != null)
            {
                if (parentObject.AutoSetWinCount() == false)
                {
                    return;
                }
            }
        }
        #endregion
        #region 检查数据合法性
        private bool TestEditData()
        {
            // The checks run in order, and the first failure shows its message and stops.
            if (string.IsNullOrWhiteSpace(LayoutName))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("布局名称不能为空。");
                return false;
            }
            // A duplicate name is allowed only when it belongs to the same ObjName, that is, the
            // layout being edited.
            if (_tvWallLayoutA.TVWallLayoutList.Exists(x => x.Name == _tvWallLayoutItem.Name))
            {
                MTVWallLayout model = _tvWallLayoutA.TVWallLayoutList.Find(x => x.Name == _tvWallLayoutItem.Name);
                if (model.ObjName != _tvWallLayoutItem.ObjName)
                {
                    Xceed.Wpf.Toolkit.MessageBox.Show("布局名称不能重复。");
                    return false;
                }
            }
            // Names must also pass the NormalName input pattern, because the name becomes part of
            // the thumbnail file path.
            if (!InputRegex.RegexInputData(RegexType.NormalName, _tvWallLayoutItem.Name))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("布局名称不能包含特殊字符。");
                return false;
            }
            return true;
        }

		
		#endregion
    }
}
