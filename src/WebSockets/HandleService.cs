/*
 * Service commands: disable is 0, enable is 1, and status query is 2.
 */
namespace NorreNex.WebSockets
{
    public enum HandleService : int
    {
        Disable = 0,
        Enable = 1,
        GetStatus = 2
    }
}
