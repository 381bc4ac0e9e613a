/*
 * Converts between decimal degrees and degree-minute-second values, as numbers or as text marked
 * with °, ' and "; the text overloads delegate to the numeric ones.
 */
using System;
using System.Linq;

namespace ExtendCtl.ArcGIS.Common
{
    public class DegreeDMSTrans
    {
        /// <summary>
        /// Each part is read up to its marker and stripped before the next is read, so 120°30'36"
        /// returns 120.51; a missing or unparseable part counts as 0.
        /// </summary>
        public static double DMSToDegree(string dms)
        {
            string dStr = string.Empty;
            if (dms.Contains("°"))
                dStr = dms.Substring(0, dms.IndexOf('°'));

            if (!string.IsNullOrEmpty(dStr))
                dms = dms.Replace(dStr + "°", string.Empty);

            string mStr = string.Empty;
            if (dms.Contains("'"))
                mStr = dms.Substring(0, dms.IndexOf('\''));

            if (!string.IsNullOrEmpty(mStr))
                dms = dms.Replace(mStr + "'", string.Empty);

            string sStr = string.Empty;
            if (dms.Contains("\""))
                sStr = dms.Substring(0, dms.IndexOf('"'));

            double d; double.TryParse(dStr, out d);
            double m; double.TryParse(mStr, out m);
            double s; double.TryParse(sStr, out s);

            return DMSToDegree(d, m, s);
        }

        /// <summary>
        /// The sign comes from d alone and negative minutes or seconds are ignored, so (-10, 30, 0)
        /// gives -10.5.
        /// </summary>
        public static double DMSToDegree(double d, double m, double s)
        {
            double result = Math.Abs(d);
            if (m > 0)
                result += m / 60;
            if (s > 0)
                result += s / 3600;

            return d < 0 ? -result : result;
        }

        public static string DegreeToDMS(double degree)
        {
            double d, m, s;
            DegreeToDMS(degree, out d, out m, out s);

            string result = d.ToString() + "°";
            // Only values below 10 get a leading zero, so 5 minutes prints as 05'.
            if (m < 10)
                result += "0" + m.ToString() + "'";
            else
                result += m.ToString() + "'";
            if (s < 10)
                result += "0" + s.ToString() + "\"";
            else
                result += s.ToString() + "\"";

            return result;
        }

        public static void DegreeToDMS(double degree, out double d, out double m, out double s)
        {
            d = Convert.ToInt16(Math.Truncate(degree));
            // Degrees truncate toward zero, and minutes and seconds come from the absolute
            // remainder, so they are never negative.
            double residue = Math.Abs(degree - d);

            m = Convert.ToInt16(Math.Truncate(residue * 60));
            s = Convert.ToInt16(Math.Round((residue * 60 - m) * 60));

            // Rounding can give 60 seconds, which carries into minutes and then into degrees away
            // from zero: 10.99999 goes from 10, 59, 60 to 10, 60, 0 to 11, 0, 0.
            if (Math.Abs(s - 60) < double.Epsilon)
            {
                m = m + 1;
                s = 0;
            }
            if (Math.Abs(m - 60) < double.Epsilon)
            {
                m = 0;
                d = degree < 0 ? d - 1 : d + 1;
            }
        }
    }
}
