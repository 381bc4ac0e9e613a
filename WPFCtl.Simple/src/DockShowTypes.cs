/*
 * Choices for which buttons a dock shows: built-in bar ones or separately added ones.
 */
namespace WPFCtl.Simple
{
	public enum DockShowTypes
	{
		/// <summary>
		/// 只显示栏内置的按钮。
		/// </summary>
		ShowBar,
		/// <summary>
		/// 只显示单独添加的按钮。
		/// </summary>
		ShowBT,
	}
}
