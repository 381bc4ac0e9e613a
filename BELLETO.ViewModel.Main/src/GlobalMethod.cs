/*
 * Static helpers shared by the main view models: timestamped status messages, per-server
 * configuration paths, a configuration password check, an image cache that downscales large
 * pictures, and PNG snapshots of controls. They also sync favourites across modules. The
 * favourites helpers read the sending FavoritesOperator's ModeName and act on the other module, so
 * a monitor edit is mirrored into the TV-wall explorer and the reverse; a module whose content is
 * not open is skipped. OnFavOperUpdataEntity stores the matched counterpart in the static
 * entityTemp, which RefreshFavOperCount later rebuilds, so they must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.Data;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Windows.Media.Imaging;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 全局方法定义
    /// </summary>
    public static class GlobalMethod
    {
        #region 成员
        /// <summary>
        /// 缩放图片 减小内存占用
        /// </summary>
        public readonly static Dictionary<string, ImageSource> BitmapDic = new Dictionary<string, ImageSource>();
        #endregion

        #region 通用数据

        /// <summary>
        /// 设置当前状态实例
        /// </summary>
        /// <param name="info">状态实例</param>
        public static void SetCurrentStatusInfo(StatusInfo info)
        {
            // Mutates the passed object: the current time is appended in brackets after four
            // spaces, so "Saved" becomes "Saved    [<now>]". A null info skips this and is still
            // assigned as the current status.
            if (info != null)
                info.Description = string.Format("{0}    [{1}]", info.Description, DateTime.Now);
            GlobalBinding.Instance.StatusOper.StatusInfo = info;
        }

        /// <summary>
        /// 设置模块数据错误状态
        /// </summary>
        public static void SetModelErrorInfo()
        {
            // Builds an Error status from the shared error-message resource and routes it through
            // SetCurrentStatusInfo, so it gets the timestamp too.
            var info = new StatusInfo
            {
                StatusType = StatusTypes.Error,
                Description = ErrorMsgCom.GetErrorResourceStr()
            };
            SetCurrentStatusInfo(info);
        }

        /// <summary>
        /// 获取配置文件名
        /// </summary>
        /// <param name="suffix">尾缀</param>
        /// <returns>完整配置文件名</returns>
        public static string GetConfigFilename(string suffix)
        {
            // The result is <base directory>ModuleConfigure\<ServerIP>_<ServerPort>\<suffix>, so
            // each server keeps its own configuration files. LoginInfo must be set before this is
            // called, and the suffix may itself contain subfolders.
            string fileName = string.Format("{0}ModuleConfigure\\{1}_{2}\\{3}",
                AppDomain.CurrentDomain.BaseDirectory,
                GlobalBinding.Instance.LoginInfo.ServerIP,
                GlobalBinding.Instance.LoginInfo.ServerPort,
                suffix);

            try
            {
                // Creates the folder that will hold the file, including any subfolders named in
                // the suffix, so callers can write at once; the file itself is not created.
                var dirName = Path.GetDirectoryName(fileName);
                if (dirName != null && !Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }
            }
            catch (PathTooLongException e)
            {
                // An over-long path is only traced; the name is still returned to the caller.
                System.Diagnostics.Trace.WriteLine(fileName);
                System.Diagnostics.Trace.WriteLine(e.Message);
            }

            return fileName;
        }

        /// <summary>
        /// 配置权限验证判定
        /// </summary>
        /// <returns>验证结果</returns>
        public static bool IsConfigAccess()
        {
            // The check applies only while configuration testing is on; otherwise access is
            // granted.
            if (GlobalVMData.IsConfigTest)
            {
                var lockData = new ConfigTestData();
                var data = new WindowData()
                    {
                        WinName = "权限验证",
                        RefStr = "LockWin",
                        DataContext = lockData
                    };
                // DialogResult is read right after Publish, so it reflects what the window handler
                // set before Publish returned. Only an explicit false denies access; any other
                // value lets the caller through.
                GlobalManager.EventAggreator.GetEvent<ShowWindowEvent>().Publish(data);
                if (lockData.DialogResult == false)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 图片缓存
        /// <summary>
        /// 创建图片，尺寸过大时生成缩略图
        /// </summary>
        /// <param name="path">图片路径</param>
        /// <returns>图片</returns>
        public static ImageSource CreateBitmapImage(string path)
        {
            // Results are cached in BitmapDic by path, so a repeated call returns the same object
            // until RemoveImage drops it. A missing file gives null and nothing is cached.
            if (!File.Exists(path))
                return null;

            ImageSource cachedImage;
            if (BitmapDic.TryGetValue(path, out cachedImage))
                return cachedImage;

            var frame = BitmapFrame.Create(new Uri(path));
            int maxSide = Math.Max(frame.PixelWidth, frame.PixelHeight);
            // Pictures whose longer side is at most 4000 pixels are cached at full size.
            if (maxSide <= 4000)
            {
                BitmapDic.Add(path, frame);
                return frame;
            }

            // Larger pictures get a longer side of thumbValue: 4001-7999 is halved (6000 gives
            // 3000), 8000-9999 takes a third (9000 gives 3000), 10000-14999 a quarter (12000 gives
            // 3000), and 15000 or more stays at 4000. The thumbnail is cached inside
            // CreateThumbnailBitmapImage.
            int thumbValue = 4000;
            if (maxSide < 8000)
                thumbValue = maxSide / 2;
            else if (maxSide < 10000)
                thumbValue = maxSide / 3;
            else if (maxSide < 15000)
                thumbValue = maxSide / 4;
            return CreateThumbnailBitmapImage(path, thumbValue);
        }

        /// <summary>
        /// 移除缓存图片
        /// </summary>
        /// <param name="path">图片路径</param>
        public static void RemoveImage(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            // A collection is forced only when an entry was actually removed, so the released
            // image's memory can be reclaimed promptly.
            if (BitmapDic.ContainsKey(path))
            {
                BitmapDic.Remove(path);
                GC.Collect();
            }
        }

        /// <summary>
        /// 创建缩略图
        /// </summary>
        /// <param name="path">图片路径</param>
        /// <param name="thumbValue">缩略图最大边长</param>
        /// <returns>缩略图</returns>
        public static ImageSource CreateThumbnailBitmapImage(string path, int thumbValue)
        {
            if (!File.Exists(path))
                return null;

            // This frame is opened only to read the pixel size; the thumbnail itself is decoded
            // from the file bytes below.
            var frame = BitmapFrame.Create(new Uri(path));
            int width = frame.PixelWidth;
            int height = frame.PixelHeight;
            var thumbImage = new BitmapImage();
            thumbImage.BeginInit();
            double ratio = (double)width / height;
            // The decode size is set only when a side exceeds thumbValue, keeping the aspect ratio
            // with the longer side at thumbValue. With thumbValue 3000, 6000x3000 gives ratio 2
            // and decodes at 3000x1500; 3000x6000 gives ratio 0.5 and decodes at 1500x3000. If
            // neither side is larger, the picture decodes at full size.
            if (width > thumbValue || height > thumbValue)
            {
                if (ratio >= 1)
                {
                    thumbImage.DecodePixelWidth = thumbValue;
                    thumbImage.DecodePixelHeight = (int)(thumbValue / ratio);
                }
                else
                {
                    thumbImage.DecodePixelWidth = (int)(thumbValue * ratio);
                    thumbImage.DecodePixelHeight = thumbValue;
                }
            }

            MemoryStream imageStream = null;
            try
            {
                // The file is read into memory and decoded with BitmapCacheOption.OnLoad, which
                // makes EndInit load the pixels at once. The stream can therefore be closed
                // straight after, and the file is not held open.
                byte[] imageBytes = File.ReadAllBytes(path);
                imageStream = new MemoryStream(imageBytes, 0, imageBytes.Length);
                thumbImage.StreamSource = imageStream;
                thumbImage.CacheOption = BitmapCacheOption.OnLoad;
                thumbImage.EndInit();
                imageStream.Close();
                // Cached under the original path, so CreateBitmapImage finds it on the next call.
                BitmapDic.Add(path, thumbImage);
            }
            catch (Exception)
            {
                if (imageStream != null)
                    imageStream.Close();
                // Any failure while reading or decoding returns the shared placeholder image from
                // resources, and nothing is cached for that path.
                return ResourceCom.GetImageSource("NonePresetIcoSource");
            }
            return thumbImage;
        }
        #endregion

        #region PNG图片生成
        /// <summary>
        /// 生成PNG图片
        /// </summary>
        /// <param name="filename">文件路径和名称</param>
        /// <param name="visual">控件视图</param>
        /// <param name="isTransparency">高度带边框标识</param>
        public static void CreatePNGFile(string filename, FrameworkElement visual,bool isTransparency)
        {
            // Does nothing if the element is null or has not been laid out yet, that is, has zero
            // actual size.
            if (visual != null && visual.ActualWidth != 0 && visual.ActualHeight != 0)
            {
                // Renders at 96 DPI, one pixel per device-independent unit; fractional sizes are
                // truncated, so 100.7 wide gives 100 pixels. Pbgra32 keeps the alpha channel that
                // the cropping below reads.
                var backBmp = new RenderTargetBitmap((int)visual.ActualWidth, (int)visual.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                backBmp.Render(visual);

                BitmapSource targetBmp = null;
                //高度带边框
                if (isTransparency)
                {
                    targetBmp = backBmp;
                }
                else
                {
                    // Otherwise the image is cropped to the smallest rectangle holding every pixel
                    // that is not fully transparent.
                    var borderAb = GetTransparentBounds(backBmp);
                    var croppedBitmap = new CroppedBitmap(backBmp, borderAb);
                    targetBmp = croppedBitmap;
                }

                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(targetBmp));

                // FileMode.Create overwrites an existing file of the same name.
                var ms = File.Open(filename, FileMode.Create);
                encoder.Save(ms);
                ms.Close();
            }
        }

        /// <summary>
        /// 获取透明边界
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static Int32Rect GetTransparentBounds(BitmapSource source)
        {
            var width = source.PixelWidth;
            var height = source.PixelHeight;
            // Copies all pixels into one array with a stride of width * 4: four bytes per pixel in
            // B, G, R, A order, so byte 3 of each pixel is its alpha.
            var bits = new byte[height * width * 4];
            source.CopyPixels(bits, width * 4, 0);

            int? top = null;
            int? left = null;
            int? right = null;
            int? bottom = null;

            // Scans every pixel and widens the bounds for each one whose alpha is not zero; a null
            // left or top means no such pixel has been seen yet.
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    var alpha = bits[(y * width + x) * 4 + 3];
                    if (alpha != 0)
                    {
                        if (left != null)
                        {
                            left = Math.Min(left.Value, x);
                            right = Math.Max(right.Value, x);
                        }
                        else
                        {
                            left = x;
                            right = x;
                        }
                        if (top != null)
                        {
                            top = Math.Min(top.Value, y);
                            bottom = Math.Max(bottom.Value, y);
                        }
                        else
                        {
                            top = y;
                            bottom = y;
                        }
                    }
                }
            }

            var borderRect = new Int32Rect();

            // The bounds are inclusive, hence the + 1: visible pixels at x 10..49 and y 5..24 give
            // X 10, Y 5, Width 40, Height 20. If every pixel is transparent, the rectangle stays
            // all zero.
            if (left.HasValue)
            {
                borderRect.X = left.Value;
                borderRect.Y = top.Value;
                borderRect.Width = right.Value - left.Value + 1;
                borderRect.Height = bottom.Value - top.Value + 1;
            };

            return borderRect;
        }
        #endregion

        #region 收藏夹操作
        /// <summary>
        /// 实体排序完成事件
        /// </summary>
        public static void OnEntityOrderTypeChanged()
        {
            // The indexer result is cast with as, so a module whose content is not open gives null
            // and is skipped. Each open module re-sorts its encoder lists under the new order
            // setting.
            MonitorManageContent monitorManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
            if (monitorManageContent != null)
            {
                monitorManageContent.EncoderOper.UpdateEntityOrder();
                monitorManageContent.LPEncoderOper.UpdateEntityOrder();
            }


            GISMapManageContent gisMapManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage] as GISMapManageContent;
            if (gisMapManageContent != null)
            {
                gisMapManageContent.GISMapConfigOper.EntityOper.UpdateEntityOrder();
            }

            PlanarMapManageContent planarMapManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage] as PlanarMapManageContent;
            if (planarMapManageContent != null)
            {
                planarMapManageContent.PlanarMapConfigOper.EntityOper.UpdateEntityOrder();
            }

            TVWallManageContent tvwallmanagecontent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
            if (tvwallmanagecontent != null)
            {
                tvwallmanagecontent.TVWallExplorerOper.EncoderOper.UpdateEntityOrder();
                tvwallmanagecontent.TVWallExplorerOper.LPEncoderOper.UpdateEntityOrder();
            }
        }

        /// <summary>
        /// Set by OnFavOperUpdataEntity to the matched counterpart root, or null on a miss;
        /// RefreshFavOperCount then rebuilds that entity's children. IsOccupy and DelGroupIsLegal
        /// declare a local of the same name and leave this field alone.
        /// </summary>
        static Entity entityTemp = null;
        /// <summary>
        /// 收藏夹操作完成更新实体数据
        /// </summary>
        /// <param name="sender">收藏夹逻辑</param>
        /// <param name="Faventity">收藏夹数据</param>
        /// <param name="root">根实体</param>
        /// <param name="operMode">操作模式</param>
        public static void OnFavOperUpdataEntity(object sender, MIFavoritesData Faventity, Entity root, string operMode)
        {
            // A change in the TV-wall favourites is mirrored into the monitor module's favourites;
            // the MonitorFavorites branch does the reverse into the TV-wall explorer. Any other
            // ModeName does nothing, and a sender that is not a FavoritesOperator makes the cast
            // throw.
            if (((FavoritesOperator)sender).ModeName.Equals("TVWallFavorites"))
            {
                MonitorManageContent monitorManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
                if (monitorManageContent != null)
                {
                    // With no favourites roots loaded in the counterpart, there is nothing to
                    // mirror.
                    if (monitorManageContent.FavOper.ObjectControlS.Count == 0)
                    {
                        return;
                    }
                    // The counterpart's root group is found by the changed root's object name. On
                    // a miss, TryGetValue also writes null into the static field.
                    monitorManageContent.FavOper.RootEntityDic.TryGetValue(root.EntityItem.ObjName, out entityTemp);
                    if (entityTemp != null)
                    {
                        // A rename (null favourites data with mode EditName) only copies the name
                        // and control name. Every other operation is passed to the counterpart's
                        // UpdateFavOperVMData with the same data and mode.
                        if (Faventity == null && operMode == "EditName")
                        {
                            entityTemp.EntityItem.Name = root.EntityItem.Name;
                            entityTemp.ControlName = root.ControlName;
                        }
                        else
                        {
                            monitorManageContent.FavOper.UpdateFavOperVMData(Faventity, entityTemp, operMode);
                        }
                    }

                }
            }
            else if (((FavoritesOperator)sender).ModeName.Equals("MonitorFavorites"))
            {

                TVWallManageContent mainContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                if (mainContent != null)
                {
                    if (mainContent.TVWallExplorerOper.FavOper.ObjectControlS.Count == 0)
                    {
                        return;
                    }
                    mainContent.TVWallExplorerOper.FavOper.RootEntityDic.TryGetValue(root.EntityItem.ObjName, out entityTemp);
                    if (entityTemp != null)
                    {
                        if (Faventity == null && operMode == "EditName")
                        {
                            entityTemp.EntityItem.Name = root.EntityItem.Name;
                            entityTemp.ControlName = root.ControlName;
                        }
                        else
                        {
                            mainContent.TVWallExplorerOper.FavOper.UpdateFavOperVMData(Faventity, entityTemp, operMode);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The key a favourite camera's entity stands under in a favourites' ChildEntityDic, found by its entry:
        /// the key holds the group's name of the time the camera came in, so a renamed group's camera is found too.
        /// </summary>
        public static string ChildEntityKey(Dictionary<string, Entity> childEntityDic, MIEntity entity)
        {
            // Scans all entries and compares values with ==. When none matches, FirstOrDefault
            // yields a default pair whose Key is null, so the result is an empty string, which
            // callers' lookups then miss.
            return childEntityDic.FirstOrDefault(x => x.Value.EntityItem == entity).Key ?? string.Empty;
        }

        /// <summary>
        /// Reports whether the camera named objName in the other module's favourites is busy,
        /// meaning live (RealTime) or in playback. Returns false when that module is not open, has
        /// no favourites loaded, lacks the camera, or when ModeName is neither known value.
        /// </summary>
        public static bool IsOccupy(object sender, string objName)
        {
            Entity entityTemp = null;

            if (((FavoritesOperator)sender).ModeName.Equals("TVWallFavorites"))
            {
                MonitorManageContent monitorManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
                if (monitorManageContent != null)
                {
                    if (monitorManageContent.FavOper.ObjectControlS.Count == 0)
                    {
                        return false;
                    }
                    // Looked up directly by objName, so the caller must pass the exact key under
                    // which the counterpart stored the camera.
                    monitorManageContent.FavOper.ChildEntityDic.TryGetValue(objName, out entityTemp);
                    if (entityTemp != null)
                    {
                        if (entityTemp.EntityState == EntityStates.RealTime || entityTemp.PlaybackState == EntityStates.Playback)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            else if (((FavoritesOperator)sender).ModeName.Equals("MonitorFavorites"))
            {
                TVWallManageContent tvWallManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                if (tvWallManageContent != null)
                {
                    if (tvWallManageContent.TVWallExplorerOper.FavOper.ObjectControlS.Count == 0)
                    {
                        return false;
                    }
                    tvWallManageContent.TVWallExplorerOper.FavOper.ChildEntityDic.TryGetValue(objName, out entityTemp);
                    if (entityTemp != null)
                    {
                        if (entityTemp.EntityState == EntityStates.RealTime || entityTemp.PlaybackState == EntityStates.Playback)
                        {
                            return true;
                        }
                        return false;
                    }
                }

            }
            return false;
        }
        /// <summary>
        /// Result flag for the recursive DelGroupIsLegal: reset to true before each walk and set to
        /// false by any busy camera found.
        /// </summary>
        public static bool IsLegal = true;


        /// <summary>
        /// Tells whether favourites group objName may be deleted, judged by the other module's
        /// copy. True if that module has no favourites loaded, lacks the group, or the group is
        /// empty; otherwise true only if no camera beneath it is live or in playback. A counterpart
        /// not open, or an unknown ModeName, falls through to false.
        /// </summary>
        public static bool DelGroupIsLegal(object sender, string objName)
        {
            Entity entityTemp = null;
            if (((FavoritesOperator)sender).ModeName.Equals("TVWallFavorites"))
            {
                MonitorManageContent monitorManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
                if (monitorManageContent != null)
                {
                    if (monitorManageContent.FavOper.ObjectControlS.Count == 0)
                    {
                        return true;
                    }
                    monitorManageContent.FavOper.RootEntityDic.TryGetValue(objName, out entityTemp);
                    if (entityTemp != null)
                    {
                        if (entityTemp.FavoritesData.Child.Count == 0)
                        {
                            return true;
                        }
                        // IsLegal must be reset before the walk, because the recursive overload
                        // only ever sets it to false.
                        IsLegal = true;
                        DelGroupIsLegal(entityTemp.FavoritesData, monitorManageContent.FavOper.ChildEntityDic);
                        return IsLegal;
                    }
                    return true;
                }
            }
            else if (((FavoritesOperator)sender).ModeName.Equals("MonitorFavorites"))
            {
                TVWallManageContent tvWallManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                if (tvWallManageContent != null)
                {
                    if (tvWallManageContent.TVWallExplorerOper.FavOper.ObjectControlS.Count == 0)
                    {
                        return true;
                    }
                    tvWallManageContent.TVWallExplorerOper.FavOper.RootEntityDic.TryGetValue(objName, out entityTemp);
                    if (entityTemp != null)
                    {
                        if (entityTemp.FavoritesData.Child.Count == 0)
                        {
                            return true;
                        }
                        IsLegal = true;
                        DelGroupIsLegal(entityTemp.FavoritesData, tvWallManageContent.TVWallExplorerOper.FavOper.ChildEntityDic);
                        return IsLegal;
                    }
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Walks the group tree depth-first without stopping early. Subgroups recurse; cameras with
        /// no entity or no matching counterpart entry are skipped.
        /// </summary>
        private static void DelGroupIsLegal(MIFavoritesData Root, Dictionary<string, Entity> ChildEntityDic)
        {
            if (Root.Child.Count == 0)
            {
                return;
            }
            Entity entityTemp;
            string str;
            foreach (var item in Root.Child)
            {
                if (item.IsGroup)
                {
                    DelGroupIsLegal(item, ChildEntityDic);
                }
                else
                {
                    entityTemp = null;
                    if (item.Entity == null)
                    {
                        continue;
                    }
                    // The counterpart entry is found by its entity rather than by name, then
                    // fetched by that key; an empty key from ChildEntityKey normally finds
                    // nothing.
                    str = ChildEntityKey(ChildEntityDic, item.Entity);
                    ChildEntityDic.TryGetValue(str, out entityTemp);
                    if (entityTemp == null)
                    {
                        continue;
                    }
                    if (entityTemp.EntityState == EntityStates.RealTime || entityTemp.PlaybackState == EntityStates.Playback)
                    {
                        IsLegal = false;
                    }

                }
            }
        }
        /// <summary>
        /// Meant to follow OnFavOperUpdataEntity. It first rebuilds the children of the root that
        /// call last matched, from that root's PreData. Then, in the other module, it recounts
        /// online states from the first favourites root and re-sorts.
        /// </summary>
        public static void RefreshFavOperCount(object sender)
        {
            if (entityTemp != null)
            {
                entityTemp.ObjectControlS = new ControlDataCollection(entityTemp.PreData);
            }
            if (((FavoritesOperator)sender).ModeName.Equals("TVWallFavorites"))
            {
                MonitorManageContent monitorManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
                if (monitorManageContent != null)
                {
                    if (monitorManageContent.FavOper.ObjectControlS.Count == 0)
                    {
                        return;
                    }
                    // Only the first root control is counted, and the cast requires it to be an
                    // Entity.
                    monitorManageContent.FavOper.CountTheOnLineState((Entity)monitorManageContent.FavOper.ObjectControlS[0]);
                    monitorManageContent.FavOper.UpdateEntityOrder();
                }
            }
            else if (((FavoritesOperator)sender).ModeName.Equals("MonitorFavorites"))
            {
                TVWallManageContent mainContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                if (mainContent != null)
                {
                    if (mainContent.TVWallExplorerOper.FavOper.ObjectControlS.Count == 0)
                    {
                        return;
                    }
                    mainContent.TVWallExplorerOper.FavOper.CountTheOnLineState((Entity)mainContent.TVWallExplorerOper.FavOper.ObjectControlS[0]);
                    mainContent.TVWallExplorerOper.FavOper.UpdateEntityOrder();
                }

            }
        }


       
        /// <summary>
        /// 监视首页 收藏夹 TVWall首页 収藏夹 实体搜索模式完成事件
        /// </summary>
        public static void OnEntitySearchChanged()
        {
            // Raises a SearchType change notification on the encoder lists of each open module so
            // their bindings read the new search mode; modules that are not open are skipped.
            MonitorManageContent monitorManageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
            if (monitorManageContent != null)
            {
                monitorManageContent.EncoderOper.NotifyChange("SearchType");
                monitorManageContent.LPEncoderOper.NotifyChange("SearchType");
            }

            TVWallManageContent tvwallmanagecontent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
            if (tvwallmanagecontent != null)
            {
                tvwallmanagecontent.TVWallExplorerOper.EncoderOper.NotifyChange("SearchType");
                tvwallmanagecontent.TVWallExplorerOper.LPEncoderOper.NotifyChange("SearchType");
            }
        }
        #endregion
    }
}
