/*
 * Lists the update notification kinds as enum values with fixed integers from zero to four.
 */
namespace Network.Updatework
{
    public enum UpdateNotify
    {
        Local = 0,
        Server = 1,
        Non = 2,
        Err = 3,
        SecondUpdate = 4,
    }
}
