/*
 * A movement step and side border width, both given as proportions.
 */
namespace WPFCtl.Simple
{
	public struct StepChange
	{
		/// <summary>
		/// 移动增加的比例。
		/// </summary>
		public double StepSize;
		/// <summary>
		/// 左右的边界宽度，单位是比例。
		/// </summary>
		public double BorderWidth;
	}
}
