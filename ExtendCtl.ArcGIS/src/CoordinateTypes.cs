/*
 * Lists coordinate systems and tile sources by fixed integer codes.
 */
namespace ExtendCtl.ArcGIS
{
    public enum CoordinateTypes
    {
        /// <summary>
        /// Values are ArcGIS spatial reference IDs, such as 4326 for geographic WGS 84 and 3857 for
        /// Web Mercator.
        /// </summary>
        GCS_WGS_1984 = 4326,
        WGS_1984_Web_Mercator = 3857,
        WGS_1984_Web_Mercator_08 = 3785,
        WGS_1984_Web_Mercator_93 = 102113,
        WGS_1984_Web_Mercator_94 = 102100,
        Xian_1980_3_Degree_GK_Zone_30 = 2354,
        Xian_1980_3_Degree_GK_Zone_39 = 2363,
        GCS_Beijing_1954 = 4214,
        GCS_China_Geodetic_Coordinate_System_2000 = 4490,
    }

    /// <summary>
    /// Codes start at 101 here and at 201 in the list below, so names shared by both lists keep
    /// distinct values.
    /// </summary>
    public enum GCSWGS84Types
    {
        ALiYun = 101,
        Baidu = 102,
        Lintu = 103,
        WorldVEC = 104,
        WorldCVA = 105,           
    }

    public enum WGS84WebMercatorTypes
    {
        Google = 201,
        Yahoo = 202,
        AMap = 203,
        Lintu = 204,
        WorldVEC = 205,
        WorldCVA = 206,           
    }
}
