namespace ValroRio.Log
{
    public enum LogTypes
    {
        Operate,
        System,
        Alarm
    }
}
