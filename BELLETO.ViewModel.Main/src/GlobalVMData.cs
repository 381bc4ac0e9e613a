/*
 * Holds application-wide view-model state as static members: setting keys, settings kept as
 * strings in GlobalManager's ConfigM and ParamM stores, lazily cached values and flags set by
 * other code. Most settings are read from the store on every get, with a default for a missing
 * key, and setters write the value back as text. InitEntitys runs GetEntitys on a background task,
 * which loads the entity tree and fills pinyin for encoders in parallel chunks, then updates
 * entity state and publishes GetEntityEvent. CleanData drops session caches when the account
 * changes, and SetVisList sets the sixteen view slots from the play-count settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ESRI.ArcGIS.Client.Projection;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.Model.VideoShare;
using BELLETO.ViewModel.Base;
using PERegister.Model;


namespace BELLETO.ViewModel.Main
{
    public static class GlobalVMData
    {
        #region Const

        /// <summary>
        /// 前端设备或后端设备
        /// </summary>
        public static bool IsFrontDevice
        {
            get { return _isFrontDevice; }
            set { _isFrontDevice = value; }
        }

        private static bool _isFrontDevice = true;


        /// <summary>
        /// Key names for reading and writing settings in the ConfigM and ParamM stores.
        /// </summary>
        public const string PVGTypeKey = "PVGType";
        public const string MDTypeKey = "MDType";
        public const string VideoOpenModeKey = "VideoOpenMode";
        public const string AutoUpdateModeKey = "AutoUpdateMode";
        public const string FTPUserIDKey = "FTPUserID";
        public const string FTPUserPasswordKey = "FTPUserPassword";
        public const string IsConfigTestKey = "IsConfigTest";
        public const string IsTestAccessKey = "IsTestAccess";
        public const string IsLoginORGKey = "IsLoginORG";
        public const string IsGetDeviceStatusKey = "IsGetDeviceStatus";
        public const string IsAllowOperateKey = "IsAllowOperate";
        public const string CaptureFormatKey = "CaptureFormat";
        public const string DecoderTypeKey = "CurrentDecoderType";

        public const string ViewAssemblyName = "SVCP";
        public const string ViewNamespaceName = "BELLETO.View.Main";

        public const string UpdateUrlKey = "UpdateUrl";

        public const string ProjectManageUrlKey = "ProjectManageUrl";

        public const string FrontDeviceLevelKey = "FrontDeviceLevel";
        public const string ServerDeviceLevelKey = "ServerDeviceLevel";

        public const string CpuWarningValueKey = "CpuWarningValue";

        public const string IsExDownLoadAllRecord = "IsExDownLoadAllRecord";

        //多屏发送方法查询录像操作时间
        public static DateTime beginTimeBySendToTVWall;
        public static DateTime endTimeBySendToTVWall;
        #endregion

        #region DATA
        private static List<MRecord> _currentRecordList;

        public static List<MRecord> CurrentRecordList
        {
            // When nothing is stored, a new empty list is returned without being saved, so items
            // added to it are not kept; assign through the setter instead.
            get { return _currentRecordList ?? new List<MRecord>(); }
            set { _currentRecordList = value; }
        }

        private static bool _isDownLoadAllRecord;
        /// <summary>
        /// 用来判断下载视频时是否所有视频下载成功。有视频下载失败则为false,默认为true
        /// </summary>
        public static bool IsDownLoadAllRecord
        {
            get { return _isDownLoadAllRecord; }
            set { _isDownLoadAllRecord = value; }
        }

        public static List<string> LocalRecordPlayList = new List<string>();


        // 是否实体分类初始化完成
        public static bool IsInitEntity { get; set; }
        public static bool IsInitEntityStatus { get; set; }

        public static bool IsInitMEntity { get; set; }

        // 本地IP
        private static string _localIPAddress = null;
        public static string LocalIPAddress
        {
            // Queries the host address on first read and caches it; an empty result is not cached,
            // so the next read queries again.
            get
            {
                // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
                if (String.IsNullOrEmpty(_localIPAddress))
                    _localIPAddress = SystemInfoCom.GetLocalHostIPAddress();
                return _localIPAddress;
            }
        }

        //获取当前线程ID
        private static string _appThreadID = null;
        public static string AppThreadID
        {
            get
            {
                // Caches the id of the UI dispatcher's thread; Application.Current must exist on
                // the first read, and CleanData clears the cache so a later read takes it again.
                if (String.IsNullOrEmpty(_appThreadID))
                    _appThreadID = Application.Current.Dispatcher.Thread.
                                                              ManagedThreadId.ToString();
                return _appThreadID;
            }
        }

        // 当前的SDK程序集名称
        public static string PVGSDKAssemblyName
        {
            get
            {
                // The configured type selects the DefaultM entry: with the default "PVG6.7" the
                // key becomes "PVG6.7AssemblyName", whose value is the assembly name used to
                // create SDK objects such as the device assist.
                string pvgType = GlobalManager.ConfigM[PVGTypeKey, "PVG6.7"];
                string key = pvgType + "AssemblyName";
                return GlobalManager.DefaultM[key];
            }
        }
        public static string MDSDKAssemblyName
        {
            get
            {
                // Same lookup with MDN as the default type, giving the key "MDNAssemblyName" when
                // nothing is configured.
                string mdType = GlobalManager.ConfigM[MDTypeKey, MDTypes.MDN.ToString()];
                string key = mdType + "AssemblyName";
                return GlobalManager.DefaultM[key];
            }
        }
        public static string OtherSDKAssemblyName
        {
            get
            {
                return GlobalManager.DefaultM["OtherSDKAssemblyName"];
            }
        }

        //是否测试环境
        public static bool IsConfigTest
        {
            get
            {
                bool b;
                // A missing key gives "True"; text that bool.TryParse rejects, such as "yes",
                // gives false.
                string configTest = GlobalManager.ConfigM[IsConfigTestKey, "True"];
                bool.TryParse(configTest, out b);
                return b;
            }
        }

        public static int FrontDeviceLevel
        {
            get
            {
                int i;
                // Parsed as a short and widened to int: "3" gives 3, while empty, non-numeric or
                // out-of-range text such as "40000" gives 0.
                string frontDeviceLevel = GlobalManager.ConfigM[FrontDeviceLevelKey, ""];
                short s;
                short.TryParse(frontDeviceLevel, out s);
                i = s;

                return i;
            }
        }

        public static int ServerDeviceLevel
        {
            get
            {
                int i;
                // Same rule as FrontDeviceLevel: anything short.TryParse rejects gives 0.
                string serverDeviceLevel = GlobalManager.ConfigM[ServerDeviceLevelKey, ""];
                short s;
                short.TryParse(serverDeviceLevel, out s);
                i = s;

                return i;
            }
        }

        //是否实时获取实体状态
        public static bool IsGetDeviceStatus
        {
            get
            {
                // Read from ParamM on every get; text that does not parse gives false.
                string getStatus = GlobalManager.ParamM[IsGetDeviceStatusKey, "False"];
                bool mIsGetDeviceStatus = false;
                bool.TryParse(getStatus, out mIsGetDeviceStatus);
                return mIsGetDeviceStatus;
            }
        }

        //是否允许操作
        public static bool IsAllowOperate
        {
            get
            {
                // A missing key gives "True", but stored text that does not parse gives false,
                // since TryParse leaves the out value false.
                string allowOperate = GlobalManager.ParamM[IsAllowOperateKey, "True"];
                bool mIsAllowOperate ;
                bool.TryParse(allowOperate, out mIsAllowOperate);
                return mIsAllowOperate;
            }
        }


        //客户端版本更新ftp地址
        public static string UpdateUrl
        {
            get
            {
                string url = GlobalManager.ParamM[UpdateUrlKey, ""];
                return url;
            }
        }

        //抓拍格式
        public static string CaptureFormat
        {
            get
            {
                // Falls back to ".png" when no format is stored; the setter writes straight to
                // ParamM.
                return GlobalManager.ParamM[CaptureFormatKey, ".png"]; 
            }
            set
            {
                GlobalManager.ParamM[CaptureFormatKey] = value;
            }
        }

        //当前解码器类型
        public static string SelectedDecoderType
        {
            get
            {
                return GlobalManager.ParamM[DecoderTypeKey, "cpu"];
            }
            set
            {
                GlobalManager.ParamM[DecoderTypeKey] = value;
            }
        }

        //屏幕标记自定义播放路数是否启用
        public static bool IsCustomLoopCount
        {
            get
            {
                // Unlike the TryParse reads above, bool.Parse and int.Parse throw a
                // FormatException on malformed stored text, so this and the following getters need
                // ParamM to hold valid values.
                return bool.Parse(GlobalManager.ParamM["IsCustomLoopCount", "True"]);
            }
            set
            {
                GlobalManager.ParamM["IsCustomLoopCount"] = value.ToString();
            }
        }

        //自定义播放路数
        public static int CustomLoopCount
        {
            get
            {
                // Stored under the key CountSelectedItem, not the property name, with 9 as the
                // default.
                return int.Parse(GlobalManager.ParamM["CountSelectedItem", "9"]);
            }
            set
            {
                GlobalManager.ParamM["CountSelectedItem"] = value.ToString();
            }
        }

        //录像查询层级是否启用
        public static bool IsOpenRecordQueryLevel
        {
            get
            {
                return bool.Parse(GlobalManager.ParamM["IsOpenRecordQueryLevel", "False"]);
            }
            set
            {
                GlobalManager.ParamM["IsOpenRecordQueryLevel"] = value.ToString();
            }
        }


        //录像查询层级的设置
        public static int RecordQueryLevelNum
        {
            get
            {
                return int.Parse(GlobalManager.ParamM["RecordQueryLevelData", "3"]);
            }
            set
            {
                GlobalManager.ParamM["RecordQueryLevelData"] = value.ToString();
            }
        }

        //视频路数是否启用自定义
        public static bool IsCustVideoPlayCount
        {
            get
            {
                // The default here is false, while SetVisList reads the same key with a default of
                // "True".
                return bool.Parse(GlobalManager.ParamM["IsCustVideoPlayCount", "false"]);
            }
            set
            {
                GlobalManager.ParamM["IsCustVideoPlayCount"] = value.ToString();
            }
        }

        //视频窗口播放路数
        public static int CustVideoPlayCount
        {
            get
            {
                // Shares the VedioCountSelectedItem key with SetVisList, which uses it as the
                // number of visible view slots.
                return int.Parse(GlobalManager.ParamM["VedioCountSelectedItem", "4"]);
            }

            set
            {
                GlobalManager.ParamM["VedioCountSelectedItem"] = value.ToString();
            }
        }
        #endregion

        #region Dojo Dic
        private static WebMercator _webMercator;
        // 墨卡托投影坐标
        public static WebMercator WebMercator
        {
            get
            {
                // Created on first use and cached; CleanData drops it so the next read makes a new
                // one.
                return _webMercator ?? (_webMercator = new WebMercator());
            }
        }
        #endregion

        #region ENTITY ORDER
        private static EntityOrderTypes _entityOrder;
        // 当前的Entity排序方式
        public static EntityOrderTypes EntityOrder
        {
            get
            {
                // Empty marks the value as not yet loaded: the first read parses the stored name,
                // default TitleOrder, into the enum, and Enum.Parse throws if the text names no
                // member. Assigning Empty makes the next read load from ParamM again.
                if (_entityOrder == EntityOrderTypes.Empty)
                    _entityOrder =
                        (EntityOrderTypes)Enum.Parse(typeof(EntityOrderTypes), GlobalManager.ParamM["EntityOrder", "TitleOrder"]);
                return _entityOrder;
            }
            set
            {
                // Updates the cache and persists the name before raising the change, so handlers
                // reading EntityOrder see the new value.
                _entityOrder = value;
                GlobalManager.ParamM["EntityOrder"] = value.ToString();
                GlobalMethod.OnEntityOrderTypeChanged();
                
            }
        }


        private static SearchOrderTypes _searchType;
        // 当前的Entity搜索方式
        public static SearchOrderTypes SearchType
        {
            get 
            {
                // Same lazy load as EntityOrder, with Location as the default name.
                if (_searchType == SearchOrderTypes.Empty)
                    _searchType =
                        (SearchOrderTypes)Enum.Parse(typeof(SearchOrderTypes), GlobalManager.ParamM["SearchOrderTypes", "Location"]);
                return _searchType;
            }
            set
            {
                _searchType = value;
                GlobalManager.ParamM["SearchOrderTypes"] = value.ToString();
                GlobalMethod.OnEntitySearchChanged();
            }
        }

        #endregion

        #region AUDIO

        // 语音开关是否打开
        public static bool IsAudionInOpen { get; set; }

        // 语音开关是否被客户端服务器请求
        public static bool IsAudioUsed { get; set; }

        #endregion

        #region KeyBoard

        public static MITimePlayControl KeyboardTimePlayControl { get; set; }

        public static bool KeyboardPlaybackRecord { get; set; }

        public static Entity KeyboradEncord { get; set; }

        #endregion

 

        public static byte[] CurrentUserFingerImgData { get; set; }

        //存放视图播放路数的显示与隐藏的集合
        private static List<Visibility> _VisList = new List<Visibility>() { Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden,
		Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden,Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden};

        public static List<Visibility> VisList
        {
            get
            {
                // Returns the shared list itself, so changes made by SetVisList reach every holder
                // of it.
                return _VisList;
            }
        }

        //标识是否是上级
        public static bool IsVideoShareSup
        {
            get
            {   
                return bool.Parse(GlobalManager.ParamM["IsSuperior", "False"]);
            }
        }

        //标识是否是下级
        public static bool IsVideoShareLow
        {
            get 
            {
                return bool.Parse(GlobalManager.ParamM["IsLower", "False"]);
            }
        }


        //存储层级对接的相关节点
        private static List<MNodeInfo> _videoShareNodeInfo;
       
        //存储视频共享节点信息集合
        public static List<MNodeInfo> VideoShareNodeInfo
        { 
            get
            {
                // Created empty on first read and kept; with no setter, callers fill or clear this
                // one list.
                return _videoShareNodeInfo ?? (_videoShareNodeInfo = new List<MNodeInfo>());
            }
           
        }

        private static MSignalingControl _signalingControl;

        public static MSignalingControl SignalingControl
        {
            get { return _signalingControl; }
            set { _signalingControl = value; }
        }

        public static int CpuWarningValue
        {
            get
            {
                // Defaults to 80; int.Parse throws if the stored text is not a number.
                return  int.Parse(GlobalManager.ParamM[GlobalVMData.CpuWarningValueKey, "80"]);
            }
        }
        public static bool IsUseFav
        {
            get {return bool.Parse(GlobalManager.ParamM["IsUseFav","False"]);}
        }

        public static bool IsMultipleDownload
        {
            get
            {
                return bool.Parse(GlobalManager.ParamM["IsMultipleDownload", "False"]);
            }
        }
       

        // 用于数据分包操作
        private static int COUNT_UNIT = 2000;

        // 必须放在属性定义发起，否则属性直接定义在属性使用后，会先被初始化
        #region METHOD
        // 载入实体信息
        private static void GetEntitys(System.Threading.CancellationToken ct)
        {
            // The ORG tree is loaded only when a login exists and reports IsLoginORG; otherwise
            // the PVG tree.
            bool isLogin = GlobalBinding.Instance.LoginInfo != null &&
                           GlobalBinding.Instance.LoginInfo.IsLoginORG;
            GlobalSDKData.EntityA.InitEntitys(isLogin ? 
                EntityTreeTypes.ORG : EntityTreeTypes.PVG);
            // ThrowIfCancellationRequested throws here, so the return after it is not reached;
            // InitEntitys catches the exception.
            if (ct.IsCancellationRequested)
            {
                ct.ThrowIfCancellationRequested();
                return;
            }
            // Set once the entity tree is loaded, before the pinyin work, so it does not mean
            // pinyin is filled yet.
            IsInitMEntity = true;

            //初始化用户信息
            GlobalSDKData.UserDataA.InitUserData();

            // 并行查询实体语音拼音的Task
            List<MIEntity> entityList = GlobalSDKData.EntityA.EncoderList;
            // The encoder list stays locked through the split and the wait, so other code locking
            // the same list waits until every pinyin task ends.
            lock (entityList)
            {
                var taskList = new List<Task>();
                //执行的次数
               int entityCount = entityList.Count;
               MathCountUnit(entityCount);
                // Ceiling division: 12000 encoders give COUNT_UNIT 5000 and chunks of 5000, 5000
                // and 2000, so 3 tasks; 4000 give 2000 and 2 tasks; 0 give no tasks.
                var taskCountall = entityCount / COUNT_UNIT + (entityCount % COUNT_UNIT == 0 ? 0 : 1);
                for (int i = 0; i < taskCountall; i++)
                {
                    // The second lambda argument is the element index; ToList runs during this
                    // iteration, so each chunk is built with the current i.
                    List<MIEntity> tempList =entityList.Where((x, y) => y >= i * COUNT_UNIT 
                        && y < (i + 1) * COUNT_UNIT).ToList();
                    // Tasks are created unstarted, with the chunk passed as state and the token
                    // attached, and TaskExUpdateState starts them together.
                    taskList.Add(new Task(x =>
                    {
                        var taskEntityList = x as List<MIEntity>;
                        string pinYin = null, pinYinFirst = null;
                        foreach (var entity in taskEntityList)
                        {
                            if (ct.IsCancellationRequested)
                            {
                                ct.ThrowIfCancellationRequested();
                                return;
                            }
                            // Each entity gets its full pinyin and the first-letter form, both
                            // computed from its Name.
                            PinYinCom.GetPinYin(entity.Name, out pinYin, out pinYinFirst);

                            entity.PinYin = pinYin;
                            entity.PinYinFirst = pinYinFirst;
                        }
                    }, tempList, ct));
                }
                TaskExUpdateState(taskList);
                try
                {
                    // WaitAll reports task failures and cancellations together as an
                    // AggregateException.
                    Task.WaitAll(taskList.ToArray());
                }
                catch (AggregateException)
                {
                    // When cancellation was requested, an OperationCanceledException replaces the
                    // aggregate so InitEntitys can swallow it; any other failure is rethrown
                    // unchanged.
                    ct.ThrowIfCancellationRequested();
                    throw;
                }
            }
        }

        //判断监控器的终端分组的数量51的分段
        private static void MathCountUnit(int entityCount)
        {
            // Up to 5000 entities use chunks of 2000 and more use 5000; at 0 the previous value
            // stays, which has no effect since no task is made.
            if (entityCount > 0 && entityCount <= 5000)
            {
                COUNT_UNIT = 2000;
            }
            else if (entityCount > 5000)
            {
                COUNT_UNIT = 5000;
            }
        }

        //父类任务线程的启动
        private static void TaskExUpdateState(List<Task> taskPop)
        {
            foreach (var task in taskPop)
            {
                // Start schedules each task on the current scheduler; GetEntitys waits for them
                // right after.
                task.Start();
            }
        }

        public static Task InitEntitys(System.Threading.CancellationTokenSource 
            tokenSource, bool isLogin)
        {
            // The outer task swallows OperationCanceledException, so cancelling during loading
            // ends it without a fault.
            return Task.Factory.StartNew(() => 
            {
                try
                {
                    tokenSource.Token.ThrowIfCancellationRequested();
                    GetEntitys(tokenSource.Token);
                }
                catch (OperationCanceledException e)
                {
                }
            }, tokenSource.Token).ContinueWith(x =>
            {
                // Runs after loading ends, whether it completed or faulted, updating entity state
                // with the IsGetDeviceStatus setting and publishing GetEntityEvent with isLogin;
                // because it takes the same token, it is cancelled instead of run when
                // cancellation is requested before it starts.
                GlobalSDKData.EntityA.UpdateState(IsGetDeviceStatus);
                GlobalManager.EventAggreator.GetEvent<GetEntityEvent>().Publish(isLogin);
            }, tokenSource.Token);
        }

        // 切换账户时清理数据
        public static void CleanData()
        {
            // Clears session caches so the next reads rebuild them, and marks entities as not
            // loaded until InitEntitys runs again.
            _appThreadID = null;
            _webMercator = null;
            IsInitMEntity = false;
            GlobalMethod.BitmapDic.Clear();
        }


        //初始化播放路数,这个方法在LoadModule的方法初始化之前执行
        public static void SetVisList()
        {
            //是启动启用自定义配置
            bool isCustVideoPlayCount = Boolean.Parse(GlobalManager.ParamM["IsCustVideoPlayCount", "True"]);
            // Parsed as Int16; with custom counts on, the value must lie between 0 and 16, because
            // slots 0 to count minus one are indexed in the sixteen-entry list.
            int camount = Int16.Parse(GlobalManager.ParamM["VedioCountSelectedItem", "4"]);
            int i = 0;
            if (isCustVideoPlayCount)//启用
            {
                // All sixteen slots are collapsed first, then the first camount are shown: with 4,
                // slots 0 to 3 are Visible and 4 to 15 Collapsed.
                for (i = 0; i < 16; i++)
                {
                    _VisList[i] = Visibility.Collapsed;//初始化视图为隐藏
                }
                for (i = 0; i < camount; i++)
                {
                    _VisList[i] = Visibility.Visible;//根据设置的路数将需要的视图更改为显示
                }
            }
            else
            {
                // With custom counts off, every slot is shown whatever the stored count.
                for (i = 0; i < 16; i++)
                {
                    _VisList[i] = Visibility.Visible;//根据设置的路数将所有视图都显示
                }

            }
        }
        #endregion
    }
}
