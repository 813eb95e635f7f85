namespace ObdeTra.DBSignOff.Forms
{
    /// <summary>
    /// Hands out the session (settings, remoting client and access rights) of the window that
    /// holds it.
    /// </summary>
    public interface IConnectionProvider
    {
        AppSession GetConnectionHost();
    }
}
