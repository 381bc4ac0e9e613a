/*
 * Choices for which button dimensions follow content size: none, width, height or both.
 */
namespace WPFCtl.Simple
{
	public enum ButtonSizeToContent
	{
		/// <summary>
		/// 不调整大小。
		/// </summary>
		None,
		/// <summary>
		/// 仅调整宽度。
		/// </summary>
		Width,
		/// <summary>
		/// 仅调整高度。
		/// </summary>
		Height,
		/// <summary>
		/// 调整宽度和高度。
		/// </summary>
		WidthAndHeight,
	}
}
