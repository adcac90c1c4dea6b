namespace NorreNex.Interfaces
{
    /// <summary>
    /// Contract that opens the given URL string in a browser.
    /// </summary>
    public interface IInvokeBrowser
    {
        void InvokeBrowser(string url);
    }
}
