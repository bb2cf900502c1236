namespace VelnoLin.Shell.Contracts
{
    /// <summary>
    /// Tells whether the application may be closed now.
    /// </summary>
    public interface IAppClosable
    {
        bool IsAppClosable();
    }
}
