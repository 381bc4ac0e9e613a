/*
 * A value type for one overlay line: two endpoints as doubles, a width, a color and a direction
 * flag; assigning it copies all fields.
 */
namespace BELLETO.Model.ISDK
{
    public struct MOSDLine
    {
        public double X1;
        public double Y1;
        public double X2;
        public double Y2;
        public int LineWidth;
        public int Color;
        public bool IsDownToUp;
    }
}
