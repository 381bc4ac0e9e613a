namespace ValroRio.Log
{
    public enum LogLevels
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
