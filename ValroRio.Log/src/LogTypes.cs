/*
 * Categories of log entry; XmlLog writes the member name into each entry's Type attribute.
 */
namespace ValroRio.Log
{
    public enum LogTypes
    {
        Operate,
        System,
        Alarm,
        Trace,
        Debug,
        Log,
        Common,
        Entry,
        Error,
        Normal,
        Local,
        View,
        BELLETO
    }
}
