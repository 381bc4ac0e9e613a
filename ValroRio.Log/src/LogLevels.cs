/*
 * Severity levels from Trace to Fatal; LogManager compares them numerically, so their order
 * matters.
 */
namespace ValroRio.Log
{
    public enum LogLevels
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
