/*
 * Reply for ListOutput: an array with one entry per output, giving its name, x and y position,
 * width and height, refresh as a double, and its modes array.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;


namespace BELLETO.Model.WELSANIX
{
    public class ListOutputRelay : RelayBase
    {
        public ListOutputRInfo[] ListOutput { get; set; }
    }

    public class ListOutputRInfo : RInfoBase
    {
        public string name { get; set; }

        public int x { get; set; }

        public int y { get; set; }

        public int width { get; set; }

        public int height { get; set; }

        public double refresh { get; set; }

        public OutputModes[] modes { get; set; }
    }
}
