/*
 * Wraps one MIEntity as a tree-node view model: it mirrors the entity's name, icon and online
 * state, keeps per-subtree channel counters, and builds child nodes from entities or favorites
 * data. Behaviour depends on a module string: InitModule, the mouse commands and selection changes
 * build private method names from it (for example "Init" + module, module + "MouseDown") and
 * invoke them by reflection. The Init methods create a module-specific encoder controller that is
 * held only through a WeakReference, and EncoderCtrl runs InitModule again whenever that reference
 * is empty or its target was collected. Status notifications from the entity rebuild or clear the
 * controller's context menu on the UI thread. A shine event marks matching nodes and their parents
 * until the user, or another node with the same handle string, stops it.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ValroRio.Event;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

#endregion
namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// Builds on ObjectControl for ParentObject, ObjectControlS, ContextMenuData, selection,
    /// visibility and shine state. ParentObject is cast back to Entity in the counting, visibility
    /// and shine walks, so any non-null parent met there must itself be an Entity or the cast
    /// throws. _groupType marks container kinds, _childAllCount and _childOnLineNum are the subtree
    /// counters shown by ChildAllCount, and _realTimeCount, _playbackCount and _loopTestCount feed
    /// the two state properties.
    /// </summary>
    public class Entity : ObjectControl
    {
        #region 变量
        /// <summary>
        /// _groupType:分组类型
        /// </summary>
        const EntityTypes _groupType = EntityTypes.PVGGroup |
                                       EntityTypes.ORGGroup |
                                       EntityTypes.GatewayServer |
                                       EntityTypes.Server |
                                       EntityTypes.Root;
        /// <summary>
        /// _filterType:过滤类型
        /// </summary>
        const EntityTypes _filterType = EntityTypes.PVGGroup |
                                       EntityTypes.ORGGroup;

        /// <summary>
        /// _entityUseType：entity使用的类型
        /// </summary>
        private readonly EntityTypes _entityUseType;

        /// <summary>
        /// _moduleUseType：entity使用的模块的类型
        /// </summary>
        private readonly string _moduleUseType;

        /// <summary>
        /// _entityItem：entity
        /// </summary>
        MIEntity _entityItem;

        /// <summary>
        /// _childAllCount：子节点数量
        /// </summary>
        int _childAllCount = 0;

        /// <summary>
        /// _childOnLineNum：子节点在线的数量
        /// </summary>
        int _childOnLineNum = 0;

        /// <summary>
        /// _realTimeCount：实时视频的数量
        /// </summary>
        int _realTimeCount = 0;

        /// <summary>
        /// _playbackCount：远程回放的数量
        /// </summary>
        int _playbackCount = 0;

        /// <summary>
        /// _loopTestCount：是否打开视频质量诊断
        /// </summary>
        bool _loopTestCount = false;
        /// <summary>
        /// _fullPath：设备的路径
        /// </summary>
        string _fullPath;
        /// <summary>
        /// _prePath：所属设备的路径
        /// </summary>
        string _prePath;

        /// <summary>
        /// _entityState： entity的状态
        /// </summary>
        protected EntityStates _entityState = EntityStates.Normal;
        /// <summary>
        /// EntityStateChanged：entity的状态 变化通知
        /// </summary>
        public event EventHandler EntityStateChanged;
        /// <summary>
        /// _entityStateImage：entity的状态的图片
        /// </summary>
        private ImageSource _entityStateImage;

        /// <summary>
        /// _playbackState：播放类型
        /// </summary>
        protected EntityStates _playbackState = EntityStates.Normal;
        /// <summary>
        /// PlaybackStateChanged：播放类型 发生变化的通知
        /// </summary>
        public event EventHandler PlaybackStateChanged;

        /// <summary>
        /// _encoderCtrl：控制entity行为的类
        /// </summary>
        private WeakReference _encoderCtrl;


        /// <summary>
        /// _isInitModuleEnd：entity是否初始化完成
        /// </summary>
        private bool _isInitModuleEnd = false;
        /// <summary>
        /// _preData：包含的entity列表
        /// </summary>
        private List<Entity> _preData = new List<Entity>();
        /// <summary>
        /// _favoritesData：favoritesData
        /// </summary>
        private MIFavoritesData _favoritesData;

        /// <summary>
        /// _shineMenuItem：停止闪烁的菜单项
        /// </summary>
        private NormalMenuItemControlData _shineMenuItem;


        #endregion

        #region 构造
        /// <summary>
        /// 控件模型构造
        /// </summary>
        /// <param name="entity">MIEntity对象</param>
        /// <param name="oper">操作器</param>
        public Entity(MIEntity entity, EntityTypes entityUseType, OperatorControl oper, string moduleUseType = "")
        {
            _entityItem = entity;
            _entityUseType = entityUseType;
            _moduleUseType = moduleUseType;
            ParentOper = oper;
            // Registers this node in the operator's lookup under the entity's ObjName;
            // RemoveEntity removes it by the same key, and children that AddEntity builds with an
            // operator register the same way.
            ParentOper.ObjectControlsDic.Add(_entityItem.ObjName, this);
            // InitData runs after registration and hooks the entity's status event and the global
            // shine events; no controller is created here, only later through EncoderCtrl or
            // InitModule.
            InitData();
        }

        /// <summary>
        /// Builds a node without an operator, so nothing is added to ObjectControlsDic and
        /// RemoveEntity skips the dictionary cleanup for it while ParentOper stays null.
        /// </summary>
        public Entity(MIEntity entity, EntityTypes entityUseType, string moduleUseType = "")
        {
            _entityItem = entity;
            _entityUseType = entityUseType;
            _moduleUseType = moduleUseType;
            InitData();
        }
        /// <summary>
        /// Entity
        /// </summary>
        /// <param name="entity">呗添加的entity</param>
        /// <param name="entityUseType">entity显示的类型】</param>
        /// <param name="favData">当前完成通道信息的配置</param>
        /// <param name="moduleUseType">使用entity显示控件的模块名称</param>
        public Entity(MIEntity entity, EntityTypes entityUseType, MIFavoritesData favData, string moduleUseType = "") : this(entity,entityUseType, moduleUseType)
        {
            // Runs after the chained constructor, so favData is still unset while InitData runs;
            // this overload never registers with an operator.
            _favoritesData = favData;
        }

        /// <summary>
        /// 控件数据初始化
        /// </summary>
        protected sealed override void InitData()
        {
            // Subscribes to the entity's status notifications; EntityItemStatusNotifyEvent then
            // refreshes the online binding and, once a controller has been requested, the context
            // menu.
            _entityItem.StatusNotifyEvent += EntityItemStatusNotifyEvent;
            //设置checkbox的形态为三态，这样子创建的节点都是可以显示三态
            IsControlCheckedThreeStatus = true;
            HandleString = _entityItem.HandleString;
            this._controlName = _entityItem.Name;
            // The icon resource key comes from the entity type: a PTZ encoder gets
            // "EntityEncoderExIcoSource" while a decoder gets "EntityDecoderIcoSource"; only
            // encoders with IsPTZ use the Ex form.
            if (_entityItem.EntityType == EntityTypes.Encoder && _entityItem.IsPTZ)
                _controlImageKey = string.Format("Entity{0}ExIcoSource", _entityItem.EntityType);
            else
                _controlImageKey = string.Format("Entity{0}IcoSource", _entityItem.EntityType);
            //设置根节点为展开

            this._isExpanded = _entityItem.ParentEntity == null;
            // Selection changes are routed to the module's "{module}IsSelected" handler through
            // EntityIsSelectedChanged.
            IsSelectedChanged += EntityIsSelectedChanged;
            // Both shine subscriptions deliver on the UI thread, since their handlers change
            // IsShine, IsExpanded and the context menu collection.
            GlobalManager.EventAggreator.GetEvent<EAEntityShineEvent>().Subscribe(OnMEntityNodeShineEvent, ThreadOption.UIThread);
            GlobalManager.EventAggreator.GetEvent<StopEntityNodeShineEvent>().Subscribe(OnStopEntityNodeShineEvent, ThreadOption.UIThread);
        }
        /// <summary>
        /// 不同使用模块对数据进行初始化
        /// </summary>
        public void InitModule()
        {
            // An empty module name selects InitNormal, which creates an encoder controller without
            // building a context menu.
            if (string.IsNullOrEmpty(_moduleUseType))
            {
                InitNormal();
                return;
            }
            //动态获取调用的方法
            var methodName = string.Format("Init{0}", _moduleUseType);
            //获取当前的方法
            var method = typeof(Entity).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            // The name is built from the module string, e.g. "Monitor" resolves to InitMonitor;
            // the lookup is on typeof(Entity), and a name with no matching private instance method
            // is skipped silently, leaving _encoderCtrl unset.
            if (method != null)
            {
                //调用相关的方法
                method.Invoke(this, null);
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// ModuleUseType：entity使用的模块的类型
        /// </summary>
        public string ModuleUseType
        {
            get { return _moduleUseType; }
        }
        /// <summary>
        /// EntityItem：entity
        /// </summary>
        public MIEntity EntityItem
        {
            get { return _entityItem; }
            // Assigning a new entity does not move the StatusNotifyEvent subscription made in
            // InitData, and it does not reset the cached FullPath and PrePath.
            set { _entityItem = value; }
        }
        /// <summary>
        /// RealTimeCount：实时视频的数量
        /// </summary>
        public int RealTimeCount
        {
            get { return _realTimeCount; }
            set
            {
                _realTimeCount = value;
                // All three state setters write the same _entityState, so the last one wins: any
                // positive count, e.g. 2, gives RealTime, and setting 0 after LoopTestCount = true
                // returns the node to Normal.
                EntityState = _realTimeCount > 0 ? EntityStates.RealTime : EntityStates.Normal;
            }
        }
        /// <summary>
        /// PlaybackCount：远程回放的数量
        /// </summary>
        public int PlaybackCount
        {
            get { return _playbackCount; }
            set
            {
                _playbackCount = value;
                // Playback has its own state field, so it can coexist with RealTime; a count of 0
                // returns it to Normal.
                PlaybackState = _playbackCount > 0 ? EntityStates.Playback : EntityStates.Normal;
            }
        }
        /// <summary>
        /// LoopTestCount：是否打开视频质量诊断
        /// </summary>
        public bool LoopTestCount
        {
            get { return _loopTestCount; }
            set
            {
                _loopTestCount = value;
                // true gives LoopTest and false resets to Normal, regardless of any open real-time
                // video count.
                EntityState = _loopTestCount ? EntityStates.LoopTest : EntityStates.Normal;
            }
        }
        /// <summary>
        /// EntityType：entity的类型:编码器、解码器....
        /// </summary>
        public EntityTypes EntityType
        {
            get { return _entityItem.EntityType; }
        }
        /// <summary>
        /// FullPath：设备的路径
        /// </summary>
        public string FullPath
        {
            // Built lazily from NamePath and cached, with every space turned into a line break,
            // e.g. "Root/Cam 01" becomes "Root/Cam\n01"; a value set through the setter replaces
            // the cache and is never recomputed.
            get { return _fullPath ?? (_fullPath = _entityItem.NamePath.Replace(" ", "\n")); }
            set { _fullPath = value; }
        }
        /// <summary>
        /// PrePath：所属设备的路径
        /// </summary>
        public string PrePath
        {
            // Cuts NamePath at its last "/" and applies the same space-to-newline swap, e.g.
            // "Root/Area 1/Cam" gives "Root/Area\n1"; a NamePath with no "/" makes Remove(-1)
            // throw ArgumentOutOfRangeException. The result is cached after the first read.
            get { return _prePath ?? (_prePath = _entityItem.NamePath.Remove(_entityItem.NamePath.LastIndexOf("/", StringComparison.Ordinal)).Replace(" ", "\n")); }
        }
        /// <summary>
        /// _childOnLineNum：子节点在线的数量
        /// </summary>
        public int ChildOnLineCount
        {
            get { return _childOnLineNum; }
            set { _childOnLineNum = value; }
        }
        /// <summary>
        /// Total shown next to an online count; it starts at -1 and is changed only through the
        /// ChildAllCount setter.
        /// </summary>
        private int ChildAllCountTemp = -1;
        /// <summary>
        /// 子节点数量
        /// </summary>
        public string ChildAllCount
        {
            get
            {
                // Checks run in order and a non-zero online count wins, e.g. 3 online with a
                // stored total of 10 gives "[3/10]"; before the setter has been used that total is
                // still -1, giving "[3/-1]".
                if (_childOnLineNum != 0)
                {
                    return string.Format("[{0}/{1}]", this._childOnLineNum, ChildAllCountTemp);
                }
                // With no channels below and no online count the label is empty.
                if (_childAllCount == 0) return "";

                // During a filtered search the stored total is shown; ParentOper must be an
                // EntityOperator here or the cast throws.
                if (ParentOper != null && ((EntityOperator)ParentOper).IsFliterSearch)
                {
                    return string.Format("[{0}/{1}]", this._childOnLineNum, ChildAllCountTemp);
                }

                // With device status enabled, the entity's own OnLineCount is paired with the
                // subtree total, e.g. "[2/5]"; otherwise only the total is shown, e.g. "[5]".
                if (GlobalVMData.IsGetDeviceStatus)
                    return string.Format("[{0}/{1}]", _entityItem.OnLineCount, _childAllCount);
                return string.Format("[{0}]", _childAllCount);
            }
            set
            {
                // The value must be an integer string; int.Parse throws on anything else,
                // including null, before the notification is raised.
                ChildAllCountTemp = int.Parse(value);
                NotifyChange("ChildAllCount");
            }
        }
        /// <summary>
        /// 设备是否在线
        /// </summary>
        public bool IsOnLine
        {
            get { return _entityItem.IsOnLine; }
        }

        public bool IsAllowOperate
        {
            get { return GlobalVMData.IsAllowOperate; }
        }

        public bool IsPTZControl
        {
            // PTZ control needs an encoder flagged IsPTZ that is either online or allowed by the
            // global IsAllowOperate flag.
            get { return (IsOnLine || IsAllowOperate) && _entityItem.EntityType == EntityTypes.Encoder && _entityItem.IsPTZ; }
        }
        /// <summary>
        /// 获取或设置entity的状态:实时视频：黄色；远程回放：绿色
        /// </summary>
        public EntityStates EntityState
        {
            // An offline entity always reads as OffLine whatever was stored, and the stored state
            // shows again as soon as the entity is back online.
            get { return !IsOnLine ? EntityStates.OffLine : _entityState; }
            set
            {
                _entityState = value;
                // The event fires before the image is replaced and before NotifyChange;
                // subscribers reading EntityState get the new value through the getter.
                OnEntityStateChanged();
                
                // The image key uses the stored state, not the offline override; the
                // EntityStateImage getter corrects for offline on every read.
                EntityStateImage = ResourceCom.GetImageSource(string.Format("State{0}IcoSource", _entityState));
                NotifyChange();
            }
        }

        /// <summary>
        /// OnEntityStateChange：当entity状态发生变化时，调用事件
        /// </summary>
        public void OnEntityStateChanged()
        {
            if (EntityStateChanged != null)
                EntityStateChanged(this, null);
        }
        /// <summary>
        /// EntityStateImage：获取状态的图片
        /// </summary>
        public ImageSource EntityStateImage
        {
            get
            {
                // The getter recomputes the image from IsOnLine and _entityState on each read, so
                // a value assigned through the setter lasts only until the next read; what the
                // setter lastingly adds is the change notification.
                if (!IsOnLine)
                {
                    _entityStateImage = ResourceCom.GetImageSource(string.Format("State{0}IcoSource", EntityStates.OffLine));
                }
                else
                {
                    _entityStateImage = ResourceCom.GetImageSource(string.Format("State{0}IcoSource", _entityState));
                }
                return _entityStateImage;
            }
            set
            {
                _entityStateImage = value;
                NotifyChange("EntityStateImage");
            }
        }
        /// <summary>
        ///  获取或设置entity的回放类型 正常：Red，；，在线：Green；离线：White
        /// </summary>
        public EntityStates PlaybackState
        {
            get { return _playbackState; }
            set
            {
                // Unlike EntityState, playback state has no offline override and no stored image;
                // PlaybackStateImage builds its key from the field on read, e.g. Playback gives
                // "StatePlaybackIcoSource".
                _playbackState = value;
                OnPlaybackStateChanged();
                NotifyChange();
            }
        }
        /// <summary>
        /// 播放状态图像发生变化的时候，调用这个事件
        /// </summary>
        private void OnPlaybackStateChanged()
        {
            if (PlaybackStateChanged != null)
                PlaybackStateChanged(this, null);
        }
        /// <summary>
        /// PlaybackStateImage：获取播放状态的图片
        /// </summary>
        public ImageSource PlaybackStateImage
        {
            get { return ResourceCom.GetImageSource("State" + _playbackState + "IcoSource"); }
        }
        /// <summary>
        /// EncoderCtrl：控制entity行为的类
        /// </summary>
        public AEncoderControl EncoderCtrl
        {
            get
            {
                // Rebuilds the controller when it was never created or its weak target was
                // collected. The flag is set before InitModule so that later status notifications
                // take the menu path. The Init methods that read EncoderCtrl again find the target
                // already set and do not recurse. Where the Init method creates nothing, e.g. for
                // non-encoders in most modules, every read repeats InitModule and returns null.
                if (_encoderCtrl == null || _encoderCtrl.Target == null)
                {
                    _isInitModuleEnd = true;
                    InitModule();
                }
                if (_encoderCtrl != null) return (AEncoderControl)_encoderCtrl.Target;
                return null;
            }
        }
        /// <summary>
        /// IsGroupNode：是否是分组类型的控件
        /// </summary>
        public bool IsGroupNode
        {
            // True when any bit overlaps the container set, e.g. Root or Server; a combined value
            // with one container bit counts too.
            get { return (EntityType & _groupType) != 0; }
        }
        /// <summary>
        /// IsInitModuleEnd：是否初始化结束
        /// </summary>
        public bool IsInitModuleEnd
        {
            get { return _isInitModuleEnd; }
            private set { _isInitModuleEnd = value; }
        }
        /// <summary>
        /// PreData：包含的节点
        /// </summary>
        public List<Entity> PreData
        {
            get { return _preData; }
        }
        /// <summary>
        /// FavoritesData：favoritesData
        /// </summary>
        public MIFavoritesData FavoritesData
        {
            get { return _favoritesData; }
            set
            {
                _favoritesData = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// 双击执行的方法
        /// </summary>
        protected override void ExMouseDoubleClickCommand()
        {
            // Double click goes to "{module}MouseDBClick" looked up on the runtime type, e.g.
            // "Monitor" calls MonitorMouseDBClick; this class has no such method for GISMapConfig
            // or PlanarMapConfig, whose Init methods replace _mouseDoubleClickCommand instead.
            if (string.IsNullOrEmpty(_moduleUseType)) return;
            //对双击执行的方法进行操作
            var methodName = _moduleUseType + "MouseDBClick";
            //获取方法
            var method = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null)
                //调用方法
                method.Invoke(this, null);
        }
        /// <summary>
        /// 按下鼠标命令
        /// </summary>
        public ICommand MouseDownCommand
        {
            get
            {
                // Created once and reused; the command parameter is ignored.
                return _mouseDownCommand ?? (_mouseDownCommand = new DelegateCommand(param => ExMouseDownCommand()));
            }
        }

        /// <summary>
        /// 按下鼠标执行的方法
        /// </summary>
        protected virtual void ExMouseDownCommand()
        {
            // Runs "{module}MouseDown" first, e.g. MonitorMouseDown starts a record query, then
            // selects the node if it is not selected yet; with an empty module name neither
            // happens.
            if (string.IsNullOrEmpty(_moduleUseType)) return;
            //对鼠标左键单击事件进行操作
            var methodName = _moduleUseType + "MouseDown";
            //获取方法
            var method = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null)
                //调用方法
                method.Invoke(this, null);
            //保持选中状态
            if (!_isSelected) IsSelected = true;
        }

        private ICommand _mouseDownCommand;

        /// <summary>
        /// MouseDragCommand：按下鼠标左键拖动的命令
        /// </summary>
        public ICommand MouseDragCommand
        {
            get
            {
                // Created once; the command parameter, the drag source, is handed on to the module
                // handler.
                return _mouseDragCommand ?? (_mouseDragCommand = new DelegateCommand(ExMouseDragCommand));
            }
        }

        /// <summary>
        /// ExMouseDragCommand：按下鼠标左键拖动的方法
        /// </summary>
        /// <param name="param"></param>
        private void ExMouseDragCommand(object param)
        {
            if (string.IsNullOrEmpty(_moduleUseType)) return;
            // The command parameter becomes the handler's single argument; each
            // "{module}MouseDrag" handler casts it to DependencyObject as the drag source and
            // passes this node as the drag data.
            var paramT = new object[] { param };
            //对鼠标左键单击事件进行操作
            var methodName = _moduleUseType + "MouseDrag";
            //获取方法
            var method = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null)
                //调用方法
                method.Invoke(this, paramT);
        }
        private ICommand _mouseDragCommand;

        #endregion

        #region 数据操作
        /// <summary>
        /// EntityIsSelectChanged：当点击entity时，调用的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EntityIsSelectedChanged(object sender, EventArgs e)
        {
            // Nothing runs while GlobalVMData.IsInitMEntity is false or no module is set; after
            // that, "{module}IsSelected" runs on every change, whether the node was selected or
            // deselected.
            if (string.IsNullOrEmpty(_moduleUseType)||!GlobalVMData.IsInitMEntity) return;
            //根据当前的编码器的选中情况，选中相关的Encoder
            var methodName = string.Format("{0}IsSelected", _moduleUseType);
            //获取方法
            var method = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null)
                //调用方法
                method.Invoke(this, null);
            // The operator hears only about selections, not deselections, and only when
            // RelationObject is an EntityOperator.
            var oper = RelationObject as EntityOperator;
            if (oper != null && _isSelected)
                oper.OnChildSelectedChangedEvent(this);
        }

        /// <summary>
        /// 在entity树形菜单下添加entity
        /// </summary>
        /// <param name="entity">添加到树形菜单中的entity</param>
        public Entity AddEntity(MIEntity entity)
        {
            // Returns the new node, or null when the entity is null or its type fits none of the
            // accepted kinds; only the channel branch changes the counters.
            if (entity == null) return null;
            Entity temp;
            // Container test: every bit of the type must lie inside _groupType, e.g. Root passes;
            // containers are added without counting or visibility changes.
            if ((entity.EntityType & _groupType) == entity.EntityType)//判断entity是否是组类型
            {
                temp = ParentOper == null ? new Entity(entity, _entityUseType, _moduleUseType) : new Entity(entity, _entityUseType, ParentOper, _moduleUseType);
                temp.ParentObject = this;
                _preData.Add(temp);
                return temp;
            }
            if (entity.EntityType == EntityTypes.GatewayServer || entity.EntityType == EntityTypes.Server)
            {
                temp = ParentOper == null ? new Entity(entity, _entityUseType, _moduleUseType) : new Entity(entity, _entityUseType, ParentOper, _moduleUseType);
                temp.ControlVis = Visibility.Collapsed;
                temp.ParentObject = this;
                _preData.Add(temp);
                return temp;
            }
            // Channel test against this node's use type: all of the entity's bits must be allowed.
            // The total goes up on this node and each parent above it, and this node and any
            // collapsed parents are made visible; the new child's own counter stays 0.
            if ((_entityUseType & entity.EntityType) == entity.EntityType)
            {
                //新增通道数量
                temp = ParentOper == null ? new Entity(entity, _entityUseType, _moduleUseType) : new Entity(entity, _entityUseType, ParentOper, _moduleUseType);
                AddCameraCount();
                SetParentVis(Visibility.Visible);
                temp.ParentObject = this;
                _preData.Add(temp);
                return temp;
            }
            return null;
        }
        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="favData">添加的数据的favData</param>
        /// <returns></returns>
        public Entity AddEntity(MIFavoritesData favData)
        {
            // Every node built in this overload uses the entity's own type as its use type, and no
            // branch here changes a counter.
            if (favData == null) return null;
            var entity = favData.Entity;
            if (entity == null) return null;
            var entityType = favData.Entity.EntityType;
            Entity temp = null;
            if (ParentOper == null)
            {
                if (favData == null)
                    temp = new Entity(entity, entityType, _moduleUseType);
                else
                    temp = new Entity(entity, entityType, favData, _moduleUseType);
            }
            else
            {
                temp = new Entity(entity, entityType, ParentOper, _moduleUseType);
            }
            // Types whose numeric value uses no bits above the lowest two, i.e. values 0 to 3, are
            // added as containers without touching visibility.
            if ((int)entity.EntityType == ((int)entity.EntityType & 3))//判断添加的entity是否是组类型
            {
                temp.ParentObject = this;
                _preData.Add(temp);
                return temp;
            }

            if (entity.EntityType == EntityTypes.GatewayServer || entity.EntityType == EntityTypes.Server)//客户端服务器节点可以被折叠
            {
                temp.ControlVis = Visibility.Collapsed;
                temp.ParentObject = this;
                _preData.Add(temp);
                return temp;
            }

            // FavoritesGroup nodes are added and make this node and its collapsed parents visible.
            if (entityType == EntityTypes.FavoritesGroup)//如果是favorite类型的，则添加进去
            {
                SetParentVis(Visibility.Visible);
                temp.ParentObject = this;
                _preData.Add(temp);
                return temp;
            }

            // Accepted when all of the entity's bits fit this node's use type.
            if ((_entityUseType & entity.EntityType) == entity.EntityType)//如果是视频通道，则设置父节点的可见性
            {
                SetParentVis(Visibility.Visible);
                temp.ParentObject = this;
                _preData.Add(temp);
                return temp;
            }

            // entityType was read from the same entity, so this accepts any encoder that the
            // use-type test above rejected.
            if (entityType == EntityTypes.Encoder && entity.EntityType == EntityTypes.Encoder)//如果是新建电视墙布局，则设置父节点的可见性
            {
                SetParentVis(Visibility.Visible);
                temp.ParentObject = this;
                _preData.Add(temp);
                return temp;
            }
            return null;
        }
        /// <summary>
        /// 移除树形菜单下的节点
        /// </summary>
        /// <param name="child">移除树形菜单下的节点</param>
        public void RemoveEntity(Entity child)
        {
            // Null is ignored; the child's ObjectControlS, not _preData, decides whether it is
            // treated as a branch or a leaf.
            if (child == null) return;

            //递归子节点并移除相关的节点是否存在
            if (child.ObjectControlS.Count > 0)
            {
                // Each grandchild is removed from the child first; every leaf removal walks
                // RemoveCameraCount from the child up to the root, so the subtree's counts are
                // taken off before the child itself goes.
                foreach (Entity temp in child.ObjectControlS)
                {
                    child.RemoveEntity(temp);
                }
                // Dispatcher.Invoke runs the cleanup synchronously on the UI thread, where the
                // bound child collection is cleared; this branch itself takes nothing off the
                // counters.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    child.ObjectControlS.Clear();
                    _preData.Remove(child);
                    if (ParentOper != null)
                    {
                        ParentOper.ObjectControlsDic.Remove(child.EntityItem.ObjName);
                        ((EntityOperator)ParentOper).SearchObjectControlS.Remove(child);
                    }
                }));
            }
            else
            {
                _preData.Remove(child);
                if (ParentOper != null)
                {
                    ParentOper.ObjectControlsDic.Remove(child.EntityItem.ObjName);
                    ((EntityOperator)ParentOper).SearchObjectControlS.Remove(child);
                }
                // A leaf removal takes one off this node and each parent above it.
                RemoveCameraCount();
            }
        }
        /// <summary>
        /// 获取树中下的视频通道的数量
        /// </summary>
        private void AddCameraCount()
        {
            // Walks to the root, so each parent's total grows by one, e.g. a camera under Area
            // under Root raises both Area's and Root's count.
            _childAllCount++;
            if (ParentObject != null)
                ((Entity)ParentObject).AddCameraCount();
            NotifyChange("ChildAllCount");
        }
        private void AddCameraOnLineCount(bool isonline)
        {
            // An online report adds one at every level up to the root; an offline report subtracts
            // one at every level only while GlobalVMData.IsInitEntityStatus is true, and otherwise
            // only the notifications run.
            if (isonline)
                ChildOnLineCount += 1;
            else if (GlobalVMData.IsInitEntityStatus)
            {
                ChildOnLineCount -= 1;
            }
            if (ParentObject != null)
                ((Entity)ParentObject).AddCameraOnLineCount(isonline);
            NotifyChange("ChildAllCount");
        }
        /// <summary>
        /// 设置自身及父节点的树控件的可见性
        /// </summary>
        /// <param name="vis">可见性</param>
        private void SetParentVis(Visibility vis)
        {
            // Collapsing climbs only while the parent has no child controls left. Showing climbs
            // while the parent is collapsed and stops at the first visible parent, e.g. adding a
            // camera under a collapsed Server shows that Server and stops at a visible Root.
            ControlVis = vis;
            if (vis == Visibility.Collapsed)
            {
                if (ParentObject != null && ParentObject.ObjectControlS.Count == 0)
                {
                    ((Entity)ParentObject).SetParentVis(vis);
                }
            }
            else
            {
                if (ParentObject != null && ParentObject.ControlVis == Visibility.Collapsed)
                {
                    ((Entity)ParentObject).SetParentVis(vis);
                }
            }
        }
        /// <summary>
        /// 移除树中下的视频通道的数量
        /// </summary>
        private void RemoveCameraCount()
        {
            // Mirror of AddCameraCount, one decrement per level up to the root; the value is not
            // clamped at zero.
            _childAllCount--;
            if (ParentObject != null)
                ((Entity)ParentObject).RemoveCameraCount();
            NotifyChange("ChildAllCount");
        }

        /// <summary>
        /// 用于删除树形菜单下的节点的方法
        /// </summary>
        /// <param name="child">待删除的节点</param>
        public void DeleteEntity(Entity child)
        {
            // A non-group child takes one off this node and its parents and leaves both child
            // lists. For a FavoritesGroup, DeleteEntity runs on this node for each member, so this
            // node's counters drop once per non-group member at any depth while the Remove calls
            // for those members find nothing here; the group itself is removed without a decrement
            // of its own.
            if (child.EntityItem.EntityType != EntityTypes.FavoritesGroup)
            {
                DeleteCameraCount();
                ObjectControlS.Remove(child);
                _preData.Remove(child);
            }
            else
            {
                foreach (Entity entity in child.ObjectControlS)
                {
                    DeleteEntity(entity);
                }
                ObjectControlS.Remove(child);
                _preData.Remove(child);
            }
        }

        /// <summary>
        /// 用于删除树形菜单下的节点的方法
        /// </summary>
        /// <param name="child">待删除的节点</param>
        public void DeleteEntityInFavEdit(Entity child)
        {
            // Neither branch changes a counter.
            if (child.EntityItem.EntityType != EntityTypes.FavoritesGroup)
            {
                ObjectControlS.Remove(child);
                _preData.Remove(child);
            }
            else
            {
                var i = 0;
                // Members are deleted in place and the index moves only past nested groups, e.g.
                // [Cam, Sub, Cam]: Cam is removed, Sub is now at 0 and skipped (i becomes 1), the
                // second Cam is removed, leaving [Sub]; the group is then removed with Sub still
                // inside it.
                while (i < child.ObjectControlS.Count)
                {
                    var sub = (Entity)child.ObjectControlS[i];
                    if (sub.EntityItem.EntityType == EntityTypes.FavoritesGroup)
                        i++;
                    else
                        child.DeleteEntityInFavEdit(sub);
                }
                ObjectControlS.Remove(child);
                _preData.Remove(child);
            }
        }

        /// <summary>
        /// 删除子节点
        /// </summary>
        public void DeleteCameraCount()
        {
            // Same walk as RemoveCameraCount, made public for DeleteEntity.
            _childAllCount--;
            if (ParentObject != null)
                ((Entity)ParentObject).DeleteCameraCount();
            NotifyChange("ChildAllCount");
        }

        #region 闪烁操作
        /// <summary>
        /// OnMEntityNodeShineEvent:
        /// </summary>
        /// <param name="data"></param>
        void OnMEntityNodeShineEvent(EAEntityShineData data)
        {
            // The event names an object, which is turned into a handle string and compared with
            // this node's, so every subscribed node for that entity starts shining.
            if (GlobalSDKData.EntityA.GetHandleString(data.EntityObjName, null) == this.HandleString)
                IsShine = true;
        }



        /// <summary>
        /// 进行闪烁的处理
        /// </summary>
        void StopShine()
        {
            // Acts only while shining, which ends the loop when the stop event published by one
            // node reaches nodes that have already stopped.
            if (_isShine)
                IsShine = false;
        }

        /// <summary>
        /// OnStopEntityNodeShineEvent
        /// </summary>
        /// <param name="param"></param>
        void OnStopEntityNodeShineEvent(object param)
        {
            var entity = (Entity)param;
            // Ignores its own publication and nodes with other handle strings; the parameter must
            // be an Entity or null, otherwise the cast throws.
            if (entity != null && !param.Equals(this)
                && entity.HandleString == this.HandleString)
                this.StopShine();
        }

        /// <summary>
        /// 闪烁事件触发
        /// </summary>
        protected override void IsShineChanged()
        {
            // Starting to shine adds the stop item and marks the parent; stopping removes the item
            // and stops the children and, through TestParentShine, parents with no other shining
            // child.
            if (_isShine)
                AddShineMenuItem();
            else
                RemoveShineMenuItem();
        }

        /// <summary>
        /// 添加闪烁事件的菜单控件
        /// </summary>
        void AddShineMenuItem()
        {
            //添加闪烁界面
            TestEntityShineMenu();

            // Marks the parent shining as well.
            if (ParentObject != null)
                ParentObject.IsShine = true;
        }

        /// <summary>
        /// 移除闪烁事件的菜单控件
        /// </summary>
        void RemoveShineMenuItem()
        {
            // The trailing separator is removed only when it is the last menu entry after the stop
            // item is gone, matching the separator TestEntityShineMenu adds before the item.
            if (ContextMenuData.Contains(_shineMenuItem))
            {
                _contextMenuData.Remove(_shineMenuItem);

                if (_contextMenuData.Count > 0)
                {
                    var separator =
                       _contextMenuData[_contextMenuData.Count - 1] as SeparatorControlData;

                    if (separator != null)
                        _contextMenuData.Remove(separator);
                }
            }

            // Children stop as well; StopShine does nothing for those that are not shining.
            foreach (Entity child in ObjectControlS)
            {
                child.StopShine();
            }

            var parent = ParentObject as Entity;
            if (parent != null)
                parent.TestParentShine();

            // Broadcasts the stop so that other Entity nodes with the same handle string stop too.
            GlobalManager.EventAggreator.GetEvent<StopEntityNodeShineEvent>().Publish(this);
        }

        /// <summary>
        /// 父节点进行闪烁的方法
        /// </summary>
        internal void TestParentShine()
        {
            // A parent stays shining while any child still shines; when none do, it clears itself
            // if it carries the stop item and in either case asks its own parent to check.
            var hasShiningChild = false;
            foreach (Entity child in ObjectControlS)
            {
                if (child.IsShine)
                    hasShiningChild = true;
            }

            if (!hasShiningChild)
            {
                if (ContextMenuData.Contains(_shineMenuItem))
                {
                    IsShine = false;
                    _contextMenuData.Remove(_shineMenuItem);
                }

                var parent = ParentObject as Entity;
                if (parent != null)
                    parent.TestParentShine();
            }
        }

        /// <summary>
        /// TestEntityShineMenu
        /// </summary>
        public void TestEntityShineMenu()
        {
            // Expands the node so shining children can be seen, creates the stop item once per
            // node, and adds it only while shining and not already present, with a separator only
            // if the menu already has entries.
            if (!IsExpanded)
                IsExpanded = true;
            if (_shineMenuItem == null)
                _shineMenuItem = new NormalMenuItemControlData
                {
                    ControlName = "停止闪烁",
                    ControlCommand = new DelegateCommand(param => StopShine())
                };
            if (_isShine && !ContextMenuData.Contains(_shineMenuItem))
            {
                if (ContextMenuData.Count > 0)
                {
                    var separator = new SeparatorControlData();
                    ContextMenuData.Add(separator);
                }
                ContextMenuData.Add(_shineMenuItem);
            }
        }

        #endregion
        #endregion


        /// <summary>
        /// EntityItemStatusNotifyEvent: 当前entity的状态发生变化的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EntityItemStatusNotifyEvent(object sender, EventArgs e)
        {
            // Until a controller has been requested, only the online binding and the state image
            // are refreshed and no menu work happens.
            if (!IsInitModuleEnd)
            {
                NotifyChange("IsOnLine");
                NotifyChange("EntityStateImage");
                return;
            }
            //进行上线或断线后的菜单处理
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Menu work is marshalled synchronously to the UI thread; online or operable
                    // entities get their controller menu rebuilt, which may recreate a collected
                    // controller through EncoderCtrl.
                    if (_entityItem.IsOnLine || IsAllowOperate)
                    {
                        if (EncoderCtrl != null)
                            EncoderCtrl.InitEncoderContextMenu();
                    }
                    else
                    {
                        // Offline handling chooses the controller view by module name because
                        // PlanarMapEncoderCtrl and GISMapEncoderCtrl are hard casts that throw for
                        // other controller types; other modules use RTEncoderCtrl, an as-cast that
                        // yields null for other types.
                        if (_moduleUseType == "PlanarMapConfig")
                        {
                            if (PlanarMapEncoderCtrl != null)
                                PlanarMapEncoderCtrl.CleanEncoderContextMenu();
                        }
                        else if (_moduleUseType == "GISMapExplorer" || _moduleUseType == "GISMapConfig")
                        {
                            if (GISMapEncoderCtrl != null)
                                GISMapEncoderCtrl.CleanEncoderContextMenu();
                        }
                        else
                        {
                            if (RTEncoderCtrl != null)
                            {
                                RTEncoderCtrl.CleanEncoderContextMenu();
                                //当编码器离线，则关闭相关的视频
                                Task.Factory.StartNew(() =>
                                {
                                    // Closing the videos runs on a pool task rather than inside
                                    // the UI-thread call; exceptions are only written to Trace.
                                    try
                                    {
                                        RTEncoderCtrl.CloseRealTimeVideo();
                                        RTEncoderCtrl.ClosePlaybackVideo();
                                    }
                                    catch (Exception ex)
                                    {
                                        Trace.WriteLine(ex.Message);
                                    }
                                });
                            }
                        }
                    }
                }));
            // These notifications are sent even when Application.Current is null and the menu work
            // was skipped.
            NotifyChange("IsOnLine");
            NotifyChange("EntityStateImage");
        }
        #region GISMapExplorer
        /// <summary>
        /// GISMapEncoderCtrl
        /// </summary>
        public GISMapEncoderControl GISMapEncoderCtrl
        {
            // Hard cast: null when there is no controller, InvalidCastException when the
            // controller is of another type.
            get { return (GISMapEncoderControl)EncoderCtrl; }
        }
        /// <summary>
        /// InitGISMapExplorer
        /// </summary>
        private void InitGISMapExplorer()
        {
            // Only encoders get a controller. The first call creates it and wraps it in a
            // WeakReference, and a call after collection puts a new one into the same reference;
            // the menu is built here whatever the online state.
            if (EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new GISMapEncoderControl(this);
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new GISMapEncoderControl(this);
                EncoderCtrl.InitEncoderContextMenu();
            }
        }
        #endregion
        #region GISMapConfig
        /// <summary>
        /// InitGISMapConfig
        /// </summary>
        private void InitGISMapConfig()
        {
            // Any type sharing a bit with the use type qualifies, not only encoders; types that do
            // not get no controller, so EncoderCtrl keeps calling InitModule for them.
            if ((int)(EntityType & _entityUseType) == 0) return;
            if (_encoderCtrl == null)
            {
                var rTdh = new GISMapEncoderControl(this);
                _encoderCtrl = new WeakReference(rTdh);
            }
            if (_encoderCtrl.Target == null)
                _encoderCtrl.Target = new GISMapEncoderControl(this);

            EncoderCtrl.InitEncoderContextMenu();
            // From now on double clicks on this node run OnGISMapConfigMouseDBClick, with the
            // command parameter as sender.
            _mouseDoubleClickCommand = new DelegateCommand(OnGISMapConfigMouseDBClick);
        }
        private void OnGISMapConfigMouseDBClick(object sender)
        {
            //获取当前的GISMap的数据
            var gISMapManage = (GISMapManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.GISMapManage];
            if (gISMapManage != null)
            {
                var operator_ = gISMapManage.GISMapConfigOper.GISMapDataGroupOper;
                // DragOverTest decides between adding this node through AddEntityByDC and going to
                // its existing item through GotoEntityItemByDC; both receive the command parameter
                // and this node.
                if (operator_.DragOverTest(this))
                {
                    operator_.AddEntityByDC(sender,this);
                }
                else
                    operator_.GotoEntityItemByDC(sender,this);
            }
        }
        private void GISMapConfigMouseDrag(object param)
        {
            // Only nodes whose type shares a bit with the use type can be dragged; this node is
            // the drag data.
            if ((int)(EntityType & _entityUseType) != 0)
                DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
        }
        private void GISMapConfigMouseDown()
        {
            // The empty body still reads GISMapEncoderCtrl, which goes through EncoderCtrl and can
            // run InitModule when no controller is alive.
            if (GISMapEncoderCtrl != null)
            {
            }
        }

        #endregion
        #region FavoriteOperator
        public FavoritesEncoderControl FEncoderCtrl
        {
            get
            {
                // as-cast: null both for other controller types and when no controller exists.
                var temp = EncoderCtrl as FavoritesEncoderControl;
                return temp;
            }
        }
        /// <summary>
        /// 初始化FavoriteOperator
        /// </summary>
        private void InitMonitorFavorites()
        {
            // Same lazy weak-controller pattern, with the module type passed in. The menu is built
            // here only when the entity is online or IsAllowOperate is set; otherwise the status
            // handler builds it once the entity comes online and IsInitModuleEnd is true.
            if (EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new FavoritesEncoderControl(this, ModuleTypes.MonitorManage) { IsBuildContextMenu = true };
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new FavoritesEncoderControl(this, ModuleTypes.MonitorManage) { IsBuildContextMenu = true };
                if (IsOnLine || IsAllowOperate)
                    EncoderCtrl.InitEncoderContextMenu();
            }
        }
        private void InitTVWallFavorites()
        {
            // Same as InitMonitorFavorites but for ModuleTypes.TVWallManage.
            if (EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new FavoritesEncoderControl(this, ModuleTypes.TVWallManage) { IsBuildContextMenu = true };
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new FavoritesEncoderControl(this, ModuleTypes.TVWallManage) { IsBuildContextMenu = true };
                if (IsOnLine || IsAllowOperate)
                    EncoderCtrl.InitEncoderContextMenu();
            }
        }

        private void InitGroupPlanFavorites()
        {
            // Same as InitMonitorFavorites but for ModuleTypes.GroupPlanManage.
            if (EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new FavoritesEncoderControl(this, ModuleTypes.GroupPlanManage) { IsBuildContextMenu = true };
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new FavoritesEncoderControl(this, ModuleTypes.GroupPlanManage) { IsBuildContextMenu = true };
                if (IsOnLine || IsAllowOperate)
                    EncoderCtrl.InitEncoderContextMenu();
            }
        }
        /// <summary>
        /// MonitorFavoritesMouseDBClick
        /// </summary>
        private void MonitorFavoritesMouseDBClick()
        {
            // Needs an online or operable entity and a favorites controller; it then plays
            // real-time video if the client has that permission, otherwise it shows an error
            // status.
            if ((IsOnLine || IsAllowOperate) && FEncoderCtrl != null)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    FEncoderCtrl.OpenRealTimeVideo();
                else
                {
                    var statusInfo = new StatusInfo { StatusType = StatusTypes.Error, Description = "当前客户端无操作【实时视频】权限" };
                    GlobalMethod.SetCurrentStatusInfo(statusInfo);
                }
            }
        }
        /// <summary>
        /// MonitorFavoritesKeyDown
        /// </summary>
        private void MonitorFavoritesKeyDown()
        {
            // Same checks and effect as MonitorFavoritesMouseDBClick.
            if ((IsOnLine || IsAllowOperate) && FEncoderCtrl != null)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    FEncoderCtrl.OpenRealTimeVideo();
                else
                {
                    var statusInfo = new StatusInfo { StatusType = StatusTypes.Error, Description = "当前客户端无操作【实时视频】权限" };
                    GlobalMethod.SetCurrentStatusInfo(statusInfo);
                }
            }
        }

        /// <summary>
        /// MonitorFavoritesMouseDown
        /// </summary>
        private void MonitorFavoritesMouseDown()
        {
            // An offline entity always gets a message naming FullPath, and the click continues
            // only when IsAllowOperate is set; encoders with the record-query permission then
            // start a record query.
            if (!IsOnLine)
            {
                var statusInfo = new StatusInfo
                {
                    StatusType = StatusTypes.Msg,
                    Description = string.Format("【{0}】设备处于断线状态", FullPath)
                };
                GlobalMethod.SetCurrentStatusInfo(statusInfo);
                if (!IsAllowOperate) return;
            }

            if (EntityType == EntityTypes.Encoder)
            {
                if (FEncoderCtrl != null)
                {
                    if (GlobalBinding.Instance.AccessOper.IsQueryRecord)
                    {
                        FEncoderCtrl.ServerRecordOper.OnQueryRecordCmd();
                    }
                }
            }
        }
        /// <summary>
        /// MonitorFavoritesMouseDrag
        /// </summary>
        /// <param name="param"></param>
        private void MonitorFavoritesMouseDrag(object param)
        {
            // Dragging starts only for online or operable encoders and only with the real-time
            // permission.
            if ((IsOnLine || IsAllowOperate) && EntityType == EntityTypes.Encoder)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
            }
        }

        /// <summary>
        /// MonitorFavoritesIsSelected
        /// </summary>
        private void MonitorFavoritesIsSelected()
        {
            // Tries the monitor module first and falls back to the TV wall layout only when the
            // monitor content is missing or of another type; either way, only selections of online
            // or operable nodes are passed on.
            var MonitorManageOper = GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage] as MonitorManageContent;
            if (MonitorManageOper != null)
            {
                if ((IsOnLine || IsAllowOperate) && _isSelected)
                    MonitorManageOper.VideoViewOper.SetVideoWinSelect(this);
            }
            else
            {
                var TVWallManageOper = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                if (TVWallManageOper != null)
                {
                    if ((IsOnLine || IsAllowOperate) && _isSelected)
                        TVWallManageOper.TVWallExplorerOper.TVWallLayoutOper.SetVideoScreenSelect(this);
                }
            }
        }
        /// <summary>
        /// TVWallFavoritesMouseDBClick
        /// </summary>
        private void TVWallFavoritesMouseDBClick()
        {
            // The check is on the WeakReference field, not its target; FEncoderCtrl goes through
            // EncoderCtrl, which recreates a collected controller.
            if ((IsOnLine || IsAllowOperate) && _encoderCtrl != null)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    FEncoderCtrl.OpenRealTimeVideo();
                else
                {
                    var statusInfo = new StatusInfo { StatusType = StatusTypes.Error, Description = "当前客户端无操作【实时视频】权限" };
                    GlobalMethod.SetCurrentStatusInfo(statusInfo);
                }
            }
        }
        /// <summary>
        /// TVWallFavoritesKeyDown
        /// </summary>
        private void TVWallFavoritesKeyDown()
        {
            // Same checks and effect as TVWallFavoritesMouseDBClick.
            if ((IsOnLine || IsAllowOperate) && _encoderCtrl != null)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    FEncoderCtrl.OpenRealTimeVideo();
                else
                {
                    var statusInfo = new StatusInfo { StatusType = StatusTypes.Error, Description = "当前客户端无操作【实时视频】权限" };
                    GlobalMethod.SetCurrentStatusInfo(statusInfo);
                }
            }
        }

        /// <summary>
        /// TVWallFavoritesMouseDown
        /// </summary>
        private void TVWallFavoritesMouseDown()
        {
            // Same offline message and gating as MonitorFavoritesMouseDown.
            if (!IsOnLine)
            {
                var statusInfo = new StatusInfo
                {
                    StatusType = StatusTypes.Msg,
                    Description = string.Format("【{0}】设备处于断线状态", FullPath)
                };
                GlobalMethod.SetCurrentStatusInfo(statusInfo);
                if (!IsAllowOperate) return;
            }

            if (EntityType == EntityTypes.Encoder)
            {
                if (FEncoderCtrl != null)
                {
                    if (GlobalBinding.Instance.AccessOper.IsQueryRecord)
                        FEncoderCtrl.ServerRecordOper.OnQueryRecordCmd();
                }
            }
        }
        /// <summary>
        /// TVWallFavoritesMouseDrag
        /// </summary>
        /// <param name="param"></param>
        private void TVWallFavoritesMouseDrag(object param)
        {
            // Same drag rule as MonitorFavoritesMouseDrag.
            if ((IsOnLine || IsAllowOperate) && EntityType == EntityTypes.Encoder)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
            }
        }
        /// <summary>
        /// TVWallFavoritesIsSelected
        /// </summary>
        private void TVWallFavoritesIsSelected()
        {
            // Hard cast: the TV wall entry must be a TVWallManageContent or absent.
            var TVWallManageOper = (TVWallManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage];
            if (TVWallManageOper == null) return;
            if ((IsOnLine || IsAllowOperate) && _isSelected)
                TVWallManageOper.TVWallExplorerOper.TVWallLayoutOper.SetVideoScreenSelect(this);
        }
        #endregion
        #region GroupPlanOperator
        #region 属性
        /// <summary>
        /// GPEncoderCtrl
        /// </summary>
        public GroupPlanEncoderControl GPEncoderCtrl
        {
            get { return (GroupPlanEncoderControl)EncoderCtrl; }
        }
        #endregion
        #region  方法
        /// <summary>
        /// InitGroupPlan
        /// </summary>
        private void InitGroupPlan()
        {
            // Same weak-controller pattern for the group plan module; the menu is built here only
            // for online or operable entities.
            if (EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new GroupPlanEncoderControl(this) { IsBuildContextMenu = true };
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new GroupPlanEncoderControl(this);
                if (IsOnLine || IsAllowOperate)
                    EncoderCtrl.InitEncoderContextMenu();
            }
        }
        /// <summary>
        /// GroupPlanMouseDBClick
        /// </summary>
        private void GroupPlanMouseDBClick()
        {
            // Plays real-time video through GPEncoderCtrl when permitted, otherwise reports the
            // missing permission.
            if (IsOnLine || IsAllowOperate)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    GPEncoderCtrl.OpenRealTimeVideo();
                else
                {
                    var statusInfo = new StatusInfo { StatusType = StatusTypes.Error, Description = "当前客户端无操作【实时视频】权限" };
                    GlobalMethod.SetCurrentStatusInfo(statusInfo);
                }
            }
        }

        private void GroupPlanMouseDown()
        {
            if (!IsOnLine)
            {
                var statusInfo = new StatusInfo
                {
                    StatusType = StatusTypes.Msg,
                    Description = string.Format("【{0}】设备处于断线状态", FullPath)
                };
                GlobalMethod.SetCurrentStatusInfo(statusInfo);
                if (!IsAllowOperate) return;
            }

            // Only encoders query records, and only with the record-query permission.
            if (EntityType == EntityTypes.Encoder)
            {
                //根据当前的左键的情况进行处理
                if (GPEncoderCtrl != null)
                {
                    if (GlobalBinding.Instance.AccessOper.IsQueryRecord)
                        GPEncoderCtrl.ServerRecordOper.OnQueryRecordCmd();
                }
            }
        }
        /// <summary>
        /// GroupPlanMouseDrag
        /// </summary>
        /// <param name="param"></param>
        private void GroupPlanMouseDrag(object param)
        {
            if ((IsOnLine || IsAllowOperate) && EntityType == EntityTypes.Encoder)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
            }
        }
        /// <summary>
        /// GroupPlanIsSelected
        /// </summary>
        private void GroupPlanIsSelected()
        {
            // Passes the selection to the video windows of the group currently shown in the plan
            // docking area; if the module, docking operator or group is absent, nothing happens.
            if ((IsOnLine || IsAllowOperate) && _isSelected && EntityType == EntityTypes.Encoder)
            {
                var groupPlanContent = (GroupPlanManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.GroupPlanManage];
                if (groupPlanContent == null) return;
                var planDockOperator = groupPlanContent.GroupPlanExplorerOper.DockingOper;
                if (planDockOperator == null) return;
                var group = planDockOperator.CurrentDataContext as VMGroup;
                if (group == null) return;
                group.GroupVideoWinOper.SetVideoWinSelect(this);
            }
        }

        #endregion
        #endregion
        #region PlanarMapConfigOperator
        #region 属性
        /// <summary>
        /// PlanarMapEncoderCtrl
        /// </summary>
        public PlanarMapEncoderControl PlanarMapEncoderCtrl
        {
            get { return (PlanarMapEncoderControl)EncoderCtrl; }
        }
        #endregion
        #region  方法
        /// <summary>
        /// InitPlanarMapConfig
        /// </summary>
        private void InitPlanarMapConfig()
        {
            // Same use-type gate and weak-controller pattern as InitGISMapConfig, with a planar
            // map controller and its own double-click command.
            if ((int)(EntityType & _entityUseType) == 0) return;
            if (_encoderCtrl == null)
            {
                var rTdh = new PlanarMapEncoderControl(this);
                _encoderCtrl = new WeakReference(rTdh);
            }
            if (_encoderCtrl.Target == null)
                _encoderCtrl.Target = new PlanarMapEncoderControl(this);

            EncoderCtrl.InitEncoderContextMenu();
            _mouseDoubleClickCommand = new DelegateCommand(OnPlanarMapConfigMouseDBClick);
        }

        /// <summary>
        /// OnPlanarMapConfigMouseDBClick
        /// </summary>
        /// <param name="sender"></param>
        private void OnPlanarMapConfigMouseDBClick(object sender)
        {
            //获取当前的planarMap的数据
            var planarMapManage = (PlanarMapManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.PlanarMapManage];
            if (planarMapManage != null)
            {
                var operator_ = planarMapManage.PlanarMapConfigOper.PlanarMapOper;
                // Adds this node to the planar map when the operator accepts it as a drop,
                // otherwise goes to its existing item; here GotoEntityItemByDC receives only the
                // node.
                if (operator_.DragOverTest(this))
                {
                    operator_.AddEntityByDC(sender, this);
                }
                else
                    operator_.GotoEntityItemByDC(this);
            }
        }

        /// <summary>
        /// PlanarMapConfigMouseDrag
        /// </summary>
        /// <param name="param"></param>
        private void PlanarMapConfigMouseDrag(object param)
        {
            if ((int)(EntityType & _entityUseType) != 0)
                DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
        }
        private void PlanarMapConfigMouseDown()
        {
            // Reading PlanarMapEncoderCtrl goes through EncoderCtrl and may run InitModule;
            // nothing else happens.
            if (PlanarMapEncoderCtrl != null)
            {
            }
        }
        #endregion
        #endregion
        #region TVWallExplorerOperator

        #region  方法
        /// <summary>
        /// InitTVWallExplorer
        /// </summary>
        private void InitTVWallExplorer()
        {
            // TV wall explorer encoders get a controller that builds context menus; the menu is
            // built here only when the entity is online or operable.
            if (EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new TVWallEncoderControl(this) { IsBuildContextMenu = true };
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new TVWallEncoderControl(this) { IsBuildContextMenu = true };
                if (IsOnLine || IsAllowOperate)
                    EncoderCtrl.InitEncoderContextMenu();
            }
        }
        /// <summary>
        /// TVWallExplorerMouseDBClick
        /// </summary>
        private void TVWallExplorerMouseDBClick()
        {
            // Plays through RTEncoderCtrl, the as-cast view of the controller.
            if ((IsOnLine || IsAllowOperate) && _encoderCtrl != null)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    RTEncoderCtrl.OpenRealTimeVideo();
                else
                {
                    var statusInfo = new StatusInfo { StatusType = StatusTypes.Error, Description = "当前客户端无操作【实时视频】权限" };
                    GlobalMethod.SetCurrentStatusInfo(statusInfo);
                }
            }
        }

        /// <summary>
        /// TVWallExplorerMouseDown
        /// </summary>
        private void TVWallExplorerMouseDown()
        {
            // Offline message and gating as in MonitorMouseDown, then a record query for encoders
            // when permitted.
            if (!IsOnLine)
            {
                var statusInfo = new StatusInfo
                {
                    StatusType = StatusTypes.Msg,
                    Description = string.Format("【{0}】设备处于断线状态", FullPath)
                };
                GlobalMethod.SetCurrentStatusInfo(statusInfo);
                if (!IsAllowOperate) return;
            }

            if (EntityType == EntityTypes.Encoder)
            {
                if (GlobalBinding.Instance.AccessOper.IsQueryRecord)
                    RTEncoderCtrl.ServerRecordOper.OnQueryRecordCmd();
            }
        }
        /// <summary>
        /// TVWallExplorerMouseDrag
        /// </summary>
        /// <param name="param"></param>
        private void TVWallExplorerMouseDrag(object param)
        {
            if ((IsOnLine || IsAllowOperate) && EntityType == EntityTypes.Encoder)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
            }
        }
        /// <summary>
        /// TVWallExplorerIsSelected
        /// </summary>
        private void TVWallExplorerIsSelected()
        {
            // Selecting an online or operable encoder selects its screen in the TV wall layout.
            var tvWallManageOper = (TVWallManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage];
            if (tvWallManageOper == null) return;
            if ((IsOnLine || IsAllowOperate) && _isSelected && EntityType == EntityTypes.Encoder)
                tvWallManageOper.TVWallExplorerOper.TVWallLayoutOper.SetVideoScreenSelect(this);
        }

        #endregion
        #endregion
        #region TVWallExplorerLPOperator

        /// <summary>
        /// InitTVWallExplorerLP
        /// </summary>
        private void InitTVWallExplorerLP()
        {
            // Creates the TV wall controller for encoders but builds no menu here; the status
            // handler builds it when the entity is reported online after IsInitModuleEnd is set.
            if (EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new TVWallEncoderControl(this) { IsBuildContextMenu = true };
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new TVWallEncoderControl(this) { IsBuildContextMenu = true };
            }
        }
        #endregion
        #region TVWallDecoderOperator

        #region  方法
        /// <summary>
        /// InitTVWallDecoder
        /// </summary>
        private void InitTVWallDecoder()
        {
            // Decoders get no controller in this module, so EncoderCtrl returns null for them and
            // runs InitModule again on each read.
            if (EntityType == EntityTypes.Decoder)
            {
            }
        }
        /// <summary>
        /// TVWallDecoderMouseDBClick
        /// </summary>
        private void TVWallDecoderMouseDBClick()
        {
            // Double click adds an online or operable decoder to the TV wall configuration layout
            // through AddChannelData.
            if ((IsOnLine || IsAllowOperate) && EntityType == EntityTypes.Decoder)
            {
                var temp = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
                if (temp != null)
                {
                    var tvWallLayout = temp.TVWallConfigOper.TVWallLayoutOper;
                    tvWallLayout.AddChannelData(this);
                }
            }
        }

        /// <summary>
        /// TVWallDecoderMouseDown
        /// </summary>
        private void TVWallDecoderMouseDown()
        {
            if (EntityType == EntityTypes.Decoder)
            {
            }
        }
        /// <summary>
        /// TVWallDecoderMouseDrag
        /// </summary>
        /// <param name="param"></param>
        private void TVWallDecoderMouseDrag(object param)
        {
            // Decoders can be dragged only when online or operable and with the real-time
            // permission.
            if ((IsOnLine || IsAllowOperate) && EntityType == EntityTypes.Decoder)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
            }
        }
        /// <summary>
        /// TVWallDecoderIsSelected
        /// </summary>
        private void TVWallDecoderIsSelected()
        {
            if (EntityType == EntityTypes.Decoder)
            {
            }
        }
        #endregion
        #endregion
        #region MonitorOperator

        /// <summary>
        /// 是否已经启动客户端录像
        /// </summary>
        private bool _isClientRecordOpen = false;

        /// <summary>
        /// 是否已经启动客户端录像
        /// </summary>
        public bool IsClientRecordOpen
        {
            get { return _isClientRecordOpen; }
            set
            {
                _isClientRecordOpen = value;
                NotifyChange("IsClientRecordOpen");
            }
        }

        #region 属性
        /// <summary>
        /// RTEncoderCtrl
        /// </summary>
        public RTEncoderControl RTEncoderCtrl
        {
            get
            {
                var temp = EncoderCtrl as RTEncoderControl;
                return temp;
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// InitNormal
        /// </summary>
        private void InitNormal()
        {
            // Default controller for an empty module name: IsBuildContextMenu is not set and no
            // menu is built here.
            if (EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new MonitorEncoderControl(this);
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new MonitorEncoderControl(this);
            }
        }
        /// <summary>
        /// InitMonitor
        /// </summary>
        private void InitMonitor()
        {
            // The monitor controller builds context menus, and the menu is built now when the
            // entity is online or operable.
            if (EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new MonitorEncoderControl(this) { IsBuildContextMenu = true };
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new MonitorEncoderControl(this) { IsBuildContextMenu = true };
                if (IsOnLine || IsAllowOperate)
                    EncoderCtrl.InitEncoderContextMenu();
            }
        }
        /// <summary>
        /// MonitorMouseDBClick
        /// </summary>
        private void MonitorMouseDBClick()
        {
            // Needs an online or operable entity; RTEncoderCtrl is the as-cast view of the monitor
            // controller.
            if ((IsOnLine || IsAllowOperate) && _encoderCtrl != null)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    RTEncoderCtrl.OpenRealTimeVideo();
                else
                {
                    var statusInfo = new StatusInfo { StatusType = StatusTypes.Error, Description = "当前客户端无操作【实时视频】权限" };
                    GlobalMethod.SetCurrentStatusInfo(statusInfo);
                }
            }
        }

        /// <summary>
        /// MonitorMouseDown
        /// </summary>
        private void MonitorMouseDown()
        {
            // The offline message uses FullPath and processing continues only with IsAllowOperate;
            // encoders then query records when permitted.
            if (!IsOnLine)
            {
                var statusInfo = new StatusInfo
                {
                    StatusType = StatusTypes.Msg,
                    Description = string.Format("【{0}】设备处于断线状态", FullPath)
                };
                GlobalMethod.SetCurrentStatusInfo(statusInfo);
                if (!IsAllowOperate) return;
            }

            if (EntityType == EntityTypes.Encoder)
            {
                if (GlobalBinding.Instance.AccessOper.IsQueryRecord)
                    RTEncoderCtrl.ServerRecordOper.OnQueryRecordCmd();
            }
        }
        /// <summary>
        /// MonitorMouseDrag
        /// </summary>
        /// <param name="param"></param>
        private void MonitorMouseDrag(object param)
        {
            if ((IsOnLine || IsAllowOperate) && EntityType == EntityTypes.Encoder)
            {
                if (GlobalBinding.Instance.AccessOper.IsPlayRealTime)
                    DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
            }
        }
        /// <summary>
        /// MonitorIsSelected
        /// </summary>
        private void MonitorIsSelected()
        {
            // Selecting an online or operable node selects its video window in the monitor view.
            var monitorManageContent = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            if (monitorManageContent == null) return;
            if ((IsOnLine || IsAllowOperate) && _isSelected)
                monitorManageContent.VideoViewOper.SetVideoWinSelect(this);
        }
        #endregion
        #endregion

        #region MonitorLPOperator

        #region 方法
        /// <summary>
        /// InitMonitorLP
        /// </summary>
        private void InitMonitorLP()
        {
            // Same as InitNormal, reading the type straight from _entityItem, which is also what
            // EntityType returns.
            if (_entityItem.EntityType == EntityTypes.Encoder)
            {
                if (_encoderCtrl == null)
                {
                    var rTdh = new MonitorEncoderControl(this);
                    _encoderCtrl = new WeakReference(rTdh);
                }
                if (_encoderCtrl.Target == null)
                    _encoderCtrl.Target = new MonitorEncoderControl(this);
            }
        }
        /// <summary>
        /// MonitorLPIsSelected
        /// </summary>
        private void MonitorLPIsSelected()
        {
            // Identical to MonitorIsSelected.
            var monitorManageContent = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            if (monitorManageContent == null) return;
            if ((IsOnLine || IsAllowOperate) && _isSelected)
                monitorManageContent.VideoViewOper.SetVideoWinSelect(this);
        }
        #endregion
        #endregion
    }
}
