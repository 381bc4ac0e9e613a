/*
 * View model for an entity shine action; it uses the base multi-target selection and only sets its
 * group name.
 */
using BELLETO.Model.Data;

namespace BELLETO.ViewModel.Main
{
    public class EAEntityShine : AAction
    {
        #region 构造函数
        /// <summary>构造函数</summary>
        public EAEntityShine(MLinkRule linkRule, MAAction action)
            : base(linkRule, action)
        {
           GroupName = "实时";
        }
        #endregion

    }
}
