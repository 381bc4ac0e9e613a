/*
 * Choices for aligning OSD text to the left or right.
 */
namespace BELLETO.Model.Data
{
    /// <summary>
    /// OSD文本数据信息排列方式
    /// </summary>
    public enum OSDTextDataAlignTypes
    {
        Left,

        Right
    }
}
