namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// A settings page that releases its view when the settings explorer closes it.
    /// </summary>
    public interface IClosableContent : IContent
    {
        void Close();
    }
}
