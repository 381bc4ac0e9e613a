/*
 * Selects whether radial panel layout follows width or height.
 */
namespace WPFCtl.Simple
{
	public enum RadialPanelOrientation
	{
		ByWidth,
		ByHeight,
	}
}
