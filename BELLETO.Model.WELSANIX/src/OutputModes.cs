/*
 * Describes one output mode: width and height as integers, and refresh as a double, so that
 * fractional rates such as 59.94 can be stored.
 */
namespace BELLETO.Model.WELSANIX
{
    public class OutputModes
    {
        private int _width;
        private int _height;
        private double _refresh;
        public int width
        {
            get => _width;
            set => _width = value;
        }
        public int height
        {
            get => _height;
            set => _height = value;
        }
        public double refresh
        {
            get => _refresh;
            set => _refresh = value;
        }
    }
}
