namespace BELLETO.ViewModel.Main
{
    public class FavoritesOperatorChildCountHelpClass
    {
        /// <summary>
        /// 设备总数
        /// </summary>
        public int AllCount { get; set; }
        /// <summary>
        /// 设备在线数
        /// </summary>
        public int OnLineCount { get; set; }
    }

}
