/*
 * Builds the tree of map layers shown in the GIS map view. In config mode it also lets the user
 * add layers and groups, import device positions from an Excel sheet, and place, find or remove
 * devices on the map. Each constructor fixes the mode before InitData runs, and InitData wraps
 * every stored layer model in a GISMapDataGroup child. Excel import opens the file on the UI
 * thread, then parses it and matches rows to devices on a worker task, and finally goes back to
 * the dispatcher to add points to the selected layer. Placing and removing devices go through the
 * shared MMapDataForVMDic dictionary on the map assist, which links each stored map item to its
 * view model, and SaveData persists the changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ExtendCtl.ArcGIS;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
using WPFCtl.Common;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// Root of the layer tree: ObjectControlS holds one GISMapDataGroup per stored layer, and
    /// _currentObject is the selected node that most actions below work on.
    /// </summary>
    public class GISMapDataGroupOperator : ConfigControl
    {
        private readonly MGISMapAssist _gisMapA;
        private readonly EntityOperator _entityOper;
        private readonly ContentModels _contentModel;
        /// <summary>
        /// Path of the import error log; only the config constructor sets it, so in explorer mode
        /// it stays null.
        /// </summary>
        private readonly string _inputLog;
        /// <summary>
        /// Backing field for IsGISOpenLoopList, loaded from the global parameter store during
        /// explorer-mode init.
        /// </summary>
        private bool _isGISOpenLoopList;

        /// <summary>
        /// Explorer mode: no entity operator, no add or delete commands and no import log are set
        /// up.
        /// </summary>
        public GISMapDataGroupOperator(MGISMapAssist mGISMapA)
        {
            _gisMapA = mGISMapA;
            _contentModel = ContentModels.Explorer;
            InitData();
        }

        /// <summary>
        /// Config mode: the fields are set before InitData because InitData branches on
        /// _contentModel and passes _entityOper to the children; the control command raises
        /// DelItemsEvent.
        /// </summary>
        public GISMapDataGroupOperator(MGISMapAssist mGISMapA, EntityOperator entityOper)
        {
            _gisMapA = mGISMapA;
            _entityOper = entityOper;
            _contentModel = ContentModels.Config;
            _controlCommand = new DelegateCommand(param => ExDelItems());
            _inputLog = GlobalMethod.GetConfigFilename(@"GISMapManage\导入错误日志.txt");
            InitData();
        }

        /// <summary>
        /// Runs from both constructors once the mode fields are set; only the branch for the
        /// current mode runs.
        /// </summary>
        protected sealed override void InitData()
        {
            if (_contentModel == ContentModels.Explorer)
            {
                MGISMapDataGroup mGISMapEntityLayer;
                GISMapDataGroup gisMapEntiyGroup;
                foreach (var mGISMapEntityLayerTemp in _gisMapA.GISMapM.MapEntityLayerList)
                {
                    mGISMapEntityLayer = mGISMapEntityLayerTemp;
                    gisMapEntiyGroup = new GISMapDataGroup(mGISMapEntityLayer, _gisMapA) { ParentObject = this };
                    ObjectControlS.Add(gisMapEntiyGroup);
                }

                // If the stored value is not "True" or "False" (case-insensitive), TryParse leaves
                // the flag false.
                var isGISOpenLoopList = GlobalManager.ParamM["IsGISOpenLoopList"];
                Boolean.TryParse(isGISOpenLoopList, out _isGISOpenLoopList);
                base.InitData();
            }

            if (_contentModel == ContentModels.Config)
            {
                // Cleared before the layers are rebuilt so entries from an earlier build do not
                // remain; GISMapDataOperator.InitData in config mode registers items that are not
                // already keys.
                _gisMapA.MMapDataForVMDic.Clear();
                MGISMapDataGroup mGISMapEntityLayer;
                GISMapDataGroup gisMapEntiyGroup;
                foreach (var mGISMapEntityLayerTemp in _gisMapA.GISMapM.MapEntityLayerList)
                {
                    mGISMapEntityLayer = mGISMapEntityLayerTemp;
                    gisMapEntiyGroup = new GISMapDataGroup(mGISMapEntityLayer, _gisMapA, _entityOper)
                        {ParentObject = this};
                    gisMapEntiyGroup.InitMenu(gisMapEntiyGroup);
                    ObjectControlS.Add(gisMapEntiyGroup);
                }

                // A config tree with no stored layers gets one default layer, and the map assist
                // is marked as refreshed.
                if (ObjectControlS.Count == 0)
                {
                    AddLayer();
                    _gisMapA.SetRefreshed();
                }
                if (_contentModel == ContentModels.Config)
                    AddRootMeun();

                _addCommand = new DelegateCommand(ExAddCommand);
                base.InitData();
            }
        }
        #region 公开属性与命令

        /// <summary> 是否打开轮循
        /// </summary>
        public Boolean IsGISOpenLoopList
        {
            get { return _isGISOpenLoopList; }
            // The new value is written to the global parameter store before the change
            // notification is raised, so listeners read the stored value.
            set
            {
                _isGISOpenLoopList = value;
                OnIsGISOpenLoopList();
                NotifyChange("IsGISOpenLoopList");
            }
        }

        private void OnIsGISOpenLoopList()
        {
            GlobalManager.ParamM["IsGISOpenLoopList"] = IsGISOpenLoopList.ToString();
        }

        private ICommand _importDataCommand;
        public ICommand ImportDataCommand
        {
            get { return _importDataCommand ?? (_importDataCommand = new DelegateCommand(ExImportCommand)); }
        }

        /// <summary>
        /// arg should be the UserControl that hosts the map. A null arg, a cancelled dialog
        /// (Stream.Null, length 0) or a failed open (null) ends the import quietly, apart from the
        /// message OpenExcelStream shows.
        /// </summary>
        private void ExImportCommand(object arg)
        {
            if (arg == null)
            {
                return;
            }
            var stream = OpenExcelStream();
            if (stream == null)
            {
                return;
            }
            if (stream.Length == 0)
            {
                return;
            }
            var mapparent = arg as UserControl;
            if (mapparent == null)
            {
                return;
            }
            //将读取文件流丢到托管线程中执行
            Task.Factory.StartNew(x =>
            {
                //读取数据
                var fileStream = x as Stream;
                // The worker task owns the stream and disposes it here, whichever way it leaves.
                using (fileStream)
                {
                    var excelData = RenderFromExcelStream(fileStream);
                    if (excelData == null)
                    {
                        // Invoke blocks the worker until the message box on the UI thread is
                        // closed.
                        mapparent.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show("读取excel文件流失败。");
                        }));
                        return;
                    }
                    //根据从excel中读取的数据获取相应的encoder
                    var entityData = GetEntityFromExcel(excelData);
                    if (entityData == null)
                    {
                        mapparent.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show("获取设备数据失败。");
                        }));
                        return;
                    }
                    // BeginInvoke queues the map update on the UI thread, which owns FindName and
                    // the map layers; the worker then disposes the stream without waiting for it.
                    mapparent.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var map = (Map)mapparent.FindName("MyMap");
                        if (map == null)
                        {
                            GlobalMethod.SetCurrentStatusInfo(new StatusInfo() { Description = "导入节点失败，请先配置地图服务" });
                        }
                        else
                        {
                            //获取地图数据并处理
                            foreach (var item in entityData)
                            {
                                AddEntityByInput(map, item);
                            }
                            // Skipped rows (unknown device, unparsable or out-of-range
                            // coordinates, empty lines) make the counts differ. For example, 10
                            // data rows with 8 matches show the notice with the log path. The
                            // dialog type is looked up by name and its static Show is called
                            // through reflection.
                            if (entityData.Count != excelData.Rows.Count) //显示未导入成功的个数
                            {
                                var typeSvc = CreatorCom.GetObjType("SVCP", "BELLETO.View.Main", "GISMessageBox");
                                typeSvc.InvokeMember("Show", BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod,
                                    null, null, new object[] { "注意，部分节点未导入成功，", "导入结束", _inputLog });
                            }
                        }
                    }));
                }
            }, stream);
        }

        private void ExAddCommand(object param)
        {
            OnAdd(param);
        }

        #endregion

        /// <summary>
        ///     添加图层
        /// </summary>
        /// <param name="param"></param>
        public void OnAdd(object param)
        {
            // param must be a boxed GISMapNodeTypes, or the cast throws. A group is added under
            // the selected layer, named after it, and nothing happens if no layer is selected; a
            // layer is added at the root.
            var nodeType = (GISMapNodeTypes)param;
            var cur = _currentObject as GISMapDataGroup;
            if (nodeType == GISMapNodeTypes.Group)
            {
                if (cur != null)
                    cur.AddGroup(cur.Name);
            }
            else if (nodeType == GISMapNodeTypes.Layer)
                AddLayer();
        }

        /// <summary>
        /// Deletes through the selected layer or group; if the selection is not a GISMapDataGroup,
        /// nothing happens.
        /// </summary>
        protected override void ExDelCommand()
        {
            var mgisMapGroup = _currentObject as GISMapDataGroup;
            if (mgisMapGroup != null)
                mgisMapGroup.OnExDel();
        }

        /// <summary>
        /// Raised by the config-mode control command and by OnDelItems; nothing happens when no
        /// handler is attached.
        /// </summary>
        public event Action DelItemsEvent;

        protected void ExDelItems()
        {
            if (DelItemsEvent != null)
                DelItemsEvent();
        }

        public void OnDelItems()
        {
            ExDelItems();
        }

        /// <summary>
        /// 打开excel存储至流中
        /// </summary>
        /// <returns></returns>
        private Stream OpenExcelStream()
        {
            // Returns Stream.Null when the dialog is cancelled and null when opening fails, and
            // the caller treats both as no file. Each failure is logged and shown to the user.
            try
            {
                var openFileDlg = new OpenFileDialog();
                openFileDlg.Filter = "excel 文件(.xls,.xlsx,.xlt)|*.xls;*.xlsx;*.xlt";
                openFileDlg.Title = "GIS节点导入";
                openFileDlg.Multiselect = false;
                bool? result = openFileDlg.ShowDialog();
                return result.Value ? openFileDlg.OpenFile() : Stream.Null;
            }
            catch (IOException ioe)
            {
                WriteGISMapInputLog(ioe.Message);
                MessageBox.Show(ioe.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            catch (ArgumentException e)
            {
                WriteGISMapInputLog(e.Message);
                MessageBox.Show(e.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            catch (InvalidOperationException e2)
            {
                WriteGISMapInputLog(e2.Message);
                MessageBox.Show(e2.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// 读取excel中内容并存储为DataTable
        /// </summary>
        /// <param name="excelStream"></param>
        /// <returns></returns>
        private DataTable RenderFromExcelStream(Stream excelStream)
        {
            try
            {
                // WorkbookFactory.Create detects the .xls or .xlsx format from the stream content.
                IWorkbook workbook = WorkbookFactory.Create(excelStream);
                {
                    //只有一个sheet
                    var sheet = workbook.GetSheetAt(0);
                    {
                        var dt = new DataTable(); //生成空的DataTable
                        // Row 0 is the header. If it is missing, or a header cell is missing or
                        // not text, an exception is thrown and the method returns null.
                        var headerRow = sheet.GetRow(0);
                        int colCount = headerRow.LastCellNum;
                        // LastCellNum is one past the last cell index, so it is used as an
                        // exclusive bound. LastRowNum is the index of the last row, so the row
                        // loop includes it.
                        var rowCount = sheet.LastRowNum;
                        //读取头
                        for (var j = headerRow.FirstCellNum; j < colCount; j++)
                        {
                            // DataTable needs unique column names, so a repeated header text
                            // throws and the whole read returns null.
                            var column = new DataColumn(headerRow.GetCell(j).StringCellValue);
                            dt.Columns.Add(column);
                        }
                        //读取行
                        for (var i = sheet.FirstRowNum + 1; i <= rowCount; i++)
                        {
                            // A missing row comes back null but still adds an empty DataRow, so
                            // blank lines count towards Rows.Count.
                            var row = sheet.GetRow(i);
                            var dataRow = dt.NewRow();
                            //将每一列的数据写入行中
                            if (row != null)
                            {
                                // Cells are shifted by the header's first column so table column 0
                                // matches the first header cell. For example, a header starting at
                                // column B (1) puts cell C (2) into table column 1; cells past the
                                // header's last column are ignored.
                                for (var j = Math.Max(row.FirstCellNum, headerRow.FirstCellNum); j < colCount; j++)
                                {
                                    if (row.GetCell(j) != null)
                                        dataRow[j - headerRow.FirstCellNum] = GetCellValue(row.GetCell(j));
                                }
                            }
                            dt.Rows.Add(dataRow); //将生成好的行添加到新生成的DataTable中
                        }
                        return dt;
                    }
                }
            }
            catch (Exception e)
            {
                WriteGISMapInputLog("读取excel失败：" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Turns a cell into text by its type. A formula is evaluated in place, which replaces it
        /// with its result, and then printed; if that fails, the cached numeric value is used.
        /// Numeric and unknown cells use the cell's own ToString.
        /// </summary>
        private string GetCellValue(ICell cell)
        {
            if (cell == null) return String.Empty;
            switch (cell.CellType)
            {
                case CellType.Blank:
                    return String.Empty;
                case CellType.Boolean:
                    return cell.BooleanCellValue.ToString();
                case CellType.Error:
                    return cell.ErrorCellValue.ToString();
                case CellType.Formula:
                    try
                    {
                        //暂时不支持自定义函数
                        var eva = WorkbookFactory.CreateFormulaEvaluator(cell.Sheet.Workbook);
                        eva.EvaluateInCell(cell);
                        return cell.ToString();
                    }
                    catch
                    {
                        var s = cell.NumericCellValue;
                        return s.ToString();
                    }
                case CellType.Numeric:
                    break;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Unknown:
                    break;
            }
            return cell.ToString();
        }

        /// <summary>
        /// 获取dt中的实体
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private List<Tuple<Entity, System.Windows.Point>> GetEntityFromExcel(DataTable dt)
        {
            // Column 0 is read as the device identifier, column 1 as longitude and column 2 as
            // latitude.
            var rows = dt.Rows;
            // Needs a non-empty entity tree whose first child is an Entity; otherwise the whole
            // import fails with null.
            if (_entityOper.ObjectControlS == null)
            {
                WriteGISMapInputLog("_entityOper.ObjectControlS is null!!");
                return null;
            }
            if (_entityOper.ObjectControlS.Count == 0)
            {
                WriteGISMapInputLog("_entityOper.ObjectControlS.Count == 0");
                return null;
            }
            var entity = _entityOper.ObjectControlS[0] as Entity;
            if (entity == null)
            {
                WriteGISMapInputLog("Entity is null!!");
                return null;
            }
            var tuples = new List<Tuple<Entity, System.Windows.Point>>();
            foreach (DataRow row in rows)
            {
                // An empty DataTable cell holds DBNull, whose ToString is an empty string.
                var handle = row[0] == null ? String.Empty : row[0].ToString();
                var entityHandle = GlobalSDKData.EntityA.GetHandleString(handle);
                var encoder =
                    _entityOper.GetObjectControl(entityHandle) as Entity;
                if (encoder != null)
                {
                    double longitude;
                    // Rows whose coordinates cannot be parsed are skipped without a log entry,
                    // unlike unknown devices and out-of-range coordinates.
                    if (!double.TryParse(row[1].ToString(), out longitude))
                        continue;
                    double latitude;
                    if (!double.TryParse(row[2].ToString(), out latitude))
                        continue;
                    if (!CheckLongitudeAndLatitude(longitude, latitude))
                    {
                        WriteGISMapInputLog(String.Format("【{0}】设备经纬度({1},{2})有误，无法导入。", handle, longitude, latitude));
                        continue;
                    }
                    var point = new System.Windows.Point(longitude, latitude);
                    tuples.Add(new Tuple<Entity, System.Windows.Point>(encoder, point));
                }
                else
                {
                    WriteGISMapInputLog(String.Format("【{0}】设备不存在，无法导入。", handle));
                }
            }
            return tuples;
        }

        /// <summary>
        /// Checks the point again, removes any existing placement of the same device so it appears
        /// only once, then adds it through AddEntity, which adds nothing if no layer is selected.
        /// </summary>
        private void AddEntityByInput(Map map, Tuple<Entity, System.Windows.Point> entity)
        {
            MapPoint point;
            var encoder = entity.Item1;
            if (!CheckLongitudeAndLatitude(entity.Item2.X, entity.Item2.Y))
            {
                WriteGISMapInputLog(String.Format("【{0}】设备经纬度({1},{2})有误，无法导入。", encoder.EntityItem.ObjName, entity.Item2.X, entity.Item2.Y));
                return;
            }
            point = new MapPoint(entity.Item2.X, entity.Item2.Y);
            //判断该设备是否已添加到地图
            if (_gisMapA.MMapDataForVMDic.Keys.Count(mapItem => encoder.HandleString == GlobalSDKData.EntityA.GetHandleString(mapItem.ObjName)) > 0) //如果存在
            {
                RemoveEntityItem(null, encoder); //将相应的移除
            }
            //将添加的实体点添加到图上
            AddEntity(point, encoder);
        }

        private bool CheckLongitudeAndLatitude(double longitude, double latitude)
        {
            // The bounds are inclusive: (180, 90) passes and (180.5, 0) fails. The first argument
            // is longitude (X) and the second is latitude (Y).
            if (longitude > 180 || longitude < -180 || latitude > 90 || latitude < -90)
            {
                return false;
            }
            return true;
        }

        private void WriteGISMapInputLog(String msg)
        {
            var group = CurrentObject as GISMapDataGroup;
            // Each entry has the current time, the selected group's name (empty if none) and the
            // message.
            String logMsg = String.Format("ERROR:{0}_{1}_{2}", DateTime.Now.ToString(), group == null ? String.Empty : group.Name, msg);
            WriteLogInfos(logMsg);
        }

        private void WriteLogInfos(string msg)
        {
            StreamWriter swLog;
            // The first write creates the file and later writes append in UTF-8; the writer is
            // disposed after every line, so the file is not held open between entries.
            if (!File.Exists(_inputLog)) //如果不存在
            {
                swLog = File.CreateText(_inputLog);
            }
            else
            {
                swLog = new StreamWriter(_inputLog, true, Encoding.UTF8);
            }
            using (swLog)
            {
                swLog.WriteLine(msg);
            }
        }

        /// <summary>
        /// Adds the root context-menu entry that creates a top-level layer.
        /// </summary>
        private void AddRootMeun()
        {
            var newLayer = new NormalMenuItemControlData()
            {
                ControlNameKey = "添加首级图层",
                ControlCommand = new DelegateCommand(param => AddLayer())
            };
            ContextMenuData.Add(newLayer);
        }

        /// <summary>
        /// Shows a message and returns false for an empty name or one that fails the
        /// special-character check.
        /// </summary>
        private Boolean VerfyStringInput(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                MessageBox.Show("名称不能为空！");
                return false;
            }
            if (!InputRegex.RegexInputData(RegexType.SpecialString, input))
            {
                MessageBox.Show("名称不能包含特殊字符！");
                return false;
            }
            return true;
        }

        public void AddLayer()
        {
            // Name and ObjName are taken from ConfigHepler using the existing layers and the given
            // prefixes.
            var name = ConfigHepler.GetFreeName(_gisMapA.GISMapM.MapEntityLayerList, "图层");
            var objName = ConfigHepler.GetFreeObjName(_gisMapA.GISMapM.MapEntityLayerList, "GISMapLayer");
            if (!VerfyStringInput(name) || !VerfyStringInput(objName))
            {
                return;
            }
            var mgisMapEntityData = new MGISMapDataGroup
            {
                Name = name,
                ObjName = objName
            };
            // The model is added to the stored layer list before its view model is built; SaveData
            // persists it once the tree has been updated.
            _gisMapA.GISMapM.MapEntityLayerList.Add(mgisMapEntityData);
            //以下部分一定要保证能正常创建_entityOper对象（保证PEDataManage注册成功）
            var gisMapEntiyGroup = new GISMapDataGroup(mgisMapEntityData, _gisMapA, _entityOper) { ParentObject = this };
            if (_contentModel == ContentModels.Config)
                gisMapEntiyGroup.InitMenu(gisMapEntiyGroup);
            gisMapEntiyGroup.IsSelected = true;
            ObjectControlS.Add(gisMapEntiyGroup);
            _gisMapA.SaveData();
        }

        /// <summary>
        /// Needs a selected node. An Entity is accepted only if no map item already refers to its
        /// handle; any other payload is accepted.
        /// </summary>
        public bool DragOverTest(object param)
        {
            if (_currentObject == null)
                return false;
            var encoder = param as Entity;
            if (encoder != null)
            {
                //不会设置成绿色：添加过程必须拖动地图定位才可以添加该设备
                return _gisMapA.MMapDataForVMDic.Keys.All(
                        mapItem => encoder.HandleString != GlobalSDKData.EntityA.GetHandleString(mapItem.ObjName));
            }
            return true;

        }

        /// <summary>
        /// The point is added to the selected layer; a non-Entity param, or a selection that is not
        /// a GISMapDataGroup, is ignored.
        /// </summary>
        public void AddEntity(MapPoint point, object param)
        {
            var encoder = param as Entity;
            if (encoder != null)
            {
                var gisMapLayer = CurrentObject as GISMapDataGroup;
                if (gisMapLayer != null)
                    gisMapLayer.GISMapLayerDataOper.AddEntity(point, encoder);
            }
        }

        /// <summary>
        /// Only encoder, decoder and TV-wall entities are placed. The casts throw if param is not
        /// an Entity or the selection is not a GISMapDataGroup, and a member access on a null
        /// selection throws as well.
        /// </summary>
        public void AddEntityByDC(object sender, object param)
        {
            var encoder = (Entity)param;
            //直接添加到地图位置上,编码器，解码器，电视墙
            if (encoder.EntityType == EntityTypes.Encoder
                || encoder.EntityType == EntityTypes.Decoder
                || encoder.EntityType == EntityTypes.TVWall)
            {
                var currentMapItem = (GISMapDataGroup)CurrentObject;
                currentMapItem.GISMapLayerDataOper.AddEntityByDC(sender, encoder);
            }
        }

        /// <summary>
        /// For every map item matching the device's handle, selects that item's grandparent node
        /// and navigates to the item; unlike RemoveEntityItem it does not stop at the first match.
        /// </summary>
        public void GotoEntityItemByDC(object sender, object param)
        {
            if (_currentObject == null)
                return;
            var encoder = param as Entity;
            if (encoder != null)
            {
                foreach (var mapData in _gisMapA.MMapDataForVMDic)
                {
                    if (encoder.HandleString ==
                        GlobalSDKData.EntityA.GetHandleString(mapData.Key.ObjName))
                    {
                        var gisMapData = (GISMapData)mapData.Value;
                        gisMapData.ParentObject.ParentObject.IsSelected = true; //根节点选择
                        gisMapData.GotoEntityItemByDC();
                    }
                }
            }
        }

        /// <summary>
        /// 移除设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="param"></param>
        public void RemoveEntityItem(object sender, object param)
        {
            // Removes only the first map item whose ObjName maps to the device's handle.
            // SetDelState resets the device and drops the dictionary entry; then the item leaves
            // the stored list and the tree, and the change is saved. If the item's parent is not a
            // GISMapDataOperator, the stored list is left unchanged.
            var encoder = param as Entity;
            if (encoder != null)
            {
                List<MMapData> mMapItems = new List<MMapData>();
                foreach (var mapData in _gisMapA.MMapDataForVMDic)
                {
                    if (encoder.HandleString ==
                        GlobalSDKData.EntityA.GetHandleString(mapData.Key.ObjName))
                    {
                        //移除，并设置编码器的状态,然后发送消息
                        var gisMapData = (GISMapData)mapData.Value;
                        //设置未添加状态
                        mMapItems.Add(gisMapData.MapDataItem);
                        var baseControl = gisMapData.ParentObject as GISMapDataOperator;
                        if (baseControl != null)
                        {
                            baseControl.SetDelState(mMapItems);
                            baseControl.GISMapDataGroupItem.MapDataList.Remove(gisMapData.MapDataItem);
                        }
                        //移除，并设置编码器的状态, 发送消息
                        gisMapData.ParentObject.ObjectControlS.Remove(gisMapData);
                        _gisMapA.SaveData();
                        break;
                    }
                }
            }
        }
    }
}
