/*
 * Lists the possible states of a file as enum values with fixed integers.
 */
namespace Network.Updatework
{
    public enum FileState
    {
        NotExist = 0,
        Normal = 1,
        Monopoly = 2,
    }
}
