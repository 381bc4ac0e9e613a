/*
 * Modes for computing movement: none restores layout, boundary based, or centred on the current
 * element.
 */
namespace WPFCtl.Simple
{
	using WPFCtl.Common;

	public enum MoveDistrictModes
	{
		/// <summary>
		/// 不计算移动，还原元素的布局。
		/// </summary>
		None,
		/// <summary>
		/// 边界模式。
		/// </summary>
		Boundary,
		/// <summary>
		/// 中心模式。当前所在位置的元素为中心。
		/// </summary>
		ItemCenter,
	}
}
