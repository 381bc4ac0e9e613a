/*
 * Base for the device commands: a subclass fills _cmdString, and ExCommand sends it by POST or GET
 * through MDHttpResponse. The Result text of the response is then deserialized into the relay type
 * T. T is null when ResponseInfo is not an MDHttpResponseInfo or deserializes to nothing. The
 * (cmd, cmdName) constructor takes a prepared string and leaves _isUsePost false, so such commands
 * go by GET.
 */
using System;


namespace BELLETO.Model.WELSANIX
{
    public abstract class CommandBase<T> where T : class
    {
        public string CommandName;
        public string Cmd;

        protected string _cmdString;
        protected bool _isUsePost;
        public Action<T, string> CmdCallBack;

        public CommandBase(bool isUsePost)
        {
            _isUsePost = isUsePost;
        }

        public CommandBase(string cmd, string cmdName)
        {
            CommandName = cmdName;
            Cmd = cmd;
            _cmdString = cmd;
        }

        public virtual T ExCommand(MDHttpResponse mdResponse)
        {
            if (_isUsePost)
            {
                mdResponse.ExecuteResponseWithPost(_cmdString);
            }
            else
            {
                mdResponse.ExecuteResponseWithGet(_cmdString);
            }
            return SendOrPostCallback(mdResponse.ResponseInfo);
        }

        /// <summary>
        /// An anonymous payload binds to this overload rather than the params one, because it fits
        /// this parameter without the expanded form.
        /// </summary>
        protected string GenerationJsonString(dynamic obj)
        {
            return CmdSerializer.SerializeObject(obj);
        }

        protected T SendOrPostCallback(object obj)
        {
            try
            {
                MDHttpResponseInfo resp = obj as MDHttpResponseInfo;
                string info;
                if (resp != null)
                {
                    T result = CmdSerializer.Deserializer<T>(resp.Result, out info);
                    if (result == null)
                    {
                        return null;
                    }
                    return result;
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected abstract string GenerationJsonString(params object[] param);

        protected virtual void CleanData()
        {

        }
    }
}
