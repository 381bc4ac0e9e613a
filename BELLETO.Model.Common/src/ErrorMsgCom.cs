namespace BELLETO.Model.Common
{
    /// <summary>
    /// Holds the last error message that a lower layer set, for the screen to show.
    /// </summary>
    public static class ErrorMsgCom
    {
        private static string _errorStr = string.Empty;

        public static void SetErrorStr(string errorStr)
        {
            _errorStr = errorStr;
        }

        public static string GetErrorResourceStr()
        {
            return _errorStr;
        }
    }
}
