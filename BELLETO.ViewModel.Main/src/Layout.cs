/*
 * A layout entry in the layout list. Double-clicking it publishes its name so the saved layout is
 * restored, and LayoutOper.CurentLayout records which entry is applied. The applied entry is
 * disabled and deselected, while the one it replaces is enabled and selected again.
 */
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
	/// <summary>
	/// 布局类。布局信息入口类。
	/// </summary>
	public class Layout : ObjectControl
	{
        #region 成员
        private readonly string _groupName;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
		public Layout(string layoutname)
		{
            // The built-in default name goes into _controlNameKey and any other name straight into
            // _controlName; both fields come from ObjectControl.
            if (layoutname == "DefaultLayout")
            {
                _controlNameKey = layoutname;
            }
            else
            {
                _controlName = layoutname;
            }
            // Every layout entry shares this one group name.
            _groupName = "LayoutGroup";
            _layoutName = layoutname;
		}
        #endregion

        #region 属性
        private string _layoutName;
		/// <summary>
		/// 布局名称
		/// </summary>
        public string LayoutName
        {
            get { return _layoutName; }
            set
            {
                _layoutName = value;
            }
        }

        /// <summary>
        /// 布局分组名称
        /// </summary>
        public string GroupName
        {
            get { return _groupName; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 双击事件设定布局
        /// </summary>
        protected override void ExMouseDoubleClickCommand()
        {
            ExSetLayoutCmd();
        }
        #endregion

        #region 命令
        #region ====执行命令====
        /// <summary>
        /// 设定布局
        /// </summary>
        internal void ExSetLayoutCmd()
        {
            try
            {
                // The restore request is published first, then the entries' states are switched.
                // Exceptions from the handlers or the state changes are shown in a message box
                // instead of propagating.
                GlobalManager.EventAggreator.GetEvent<ResotreLayoutEvent>().Publish(_layoutName);

                this.IsEnabled = false;
                this.IsChecked = false;
                this.IsSelected = false;

                // Skipped when this entry is already current, so reapplying it leaves the previous
                // entry untouched.
                if (GlobalBinding.Instance.SysConfigOper.LayoutOper.CurentLayout != this)
                {
                    if (GlobalBinding.Instance.SysConfigOper.LayoutOper.CurentLayout != null)
                    {
                        GlobalBinding.Instance.SysConfigOper.LayoutOper.CurentLayout.IsEnabled = true;
                        GlobalBinding.Instance.SysConfigOper.LayoutOper.CurentLayout.IsSelected = true;
                    }
                    GlobalBinding.Instance.SysConfigOper.LayoutOper.CurentLayout = this;
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }
        #endregion
        #endregion
    }
}
