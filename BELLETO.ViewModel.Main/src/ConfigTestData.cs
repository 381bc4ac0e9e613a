/*
 * Holds two dialog-related flags, IsAllowCancle and DialogResult, which the constructor sets to
 * true by default.
 */
namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 配置测试数据类
    /// </summary>
    public class ConfigTestData
    {
        public ConfigTestData()
        {
            IsAllowCancle = true;
            DialogResult = true;
        }
        public bool IsAllowCancle { get; set; }
        public bool DialogResult { get; set; }
    }
}
