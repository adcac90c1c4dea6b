/*
 * Message outcome codes: success is 1 and error is 2; no member uses 0.
 */
namespace NorreNex.WebSockets
{
    public enum MessageResult : int
    {
        Success = 1,
        Error = 2
    }
}
