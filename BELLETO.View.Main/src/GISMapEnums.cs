/*
 * Map tool modes and measurement kinds with explicit values, where MeasureTypes starts at 1.
 */
namespace BELLETO.View.Main
{
    public enum GISMapToolTypes
    {
        MousePan = 0,
        RegionSelect = 1,
        RegionZoomIn = 2,
        RegionZoomOut = 3,
        Measure = 4
    }

    public enum MeasureTypes
    {
        Distance = 1,
        Area = 2
    }
}
