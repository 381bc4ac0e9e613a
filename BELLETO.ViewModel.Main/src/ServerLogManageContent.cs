/*
 * Lazily creates the server log operator for this content and drops it on application exit. Update
 * notifications reach its two entity operators only while it exists.
 */
namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 服务端日志管理Center内容类。
    /// </summary>
    public class ServerLogManageContent : ContentData
    {
        private ServerLogOperator _serverLogOper;
        /// <summary>
        /// 服务端日志操作器。
        /// </summary>
        public ServerLogOperator ServerLogOper
        {
            get
            {
                // It is created on first read, so a read after AppExit builds a fresh one.
                return _serverLogOper ?? (_serverLogOper = new ServerLogOperator());
            }
            set
            {
                _serverLogOper = value;
                NotifyChange();
            }
        }


        public override void AppExit()
        {
            _serverLogOper = null;
        }

        public override void UpdateNotify()
        {
            // This checks the field rather than the property, so notifying never creates an
            // operator.
            if (_serverLogOper != null)
            {
                _serverLogOper.ConditionOPer.EntityOperE.UpdateNotify();
                _serverLogOper.ConditionOPer.EntityOperO.UpdateNotify();
            }
        }
    }
}
