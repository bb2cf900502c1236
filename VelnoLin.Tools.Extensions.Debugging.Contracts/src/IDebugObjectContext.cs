namespace VelnoLin.Tools.Extensions.Debugging.Contracts
{
    /// <summary>
    /// The role under which the debug manager (the one that <see cref="IDebugRegistrar"/> registers instances with)
    /// is resolved as the process's context of instances kept for diagnosis.
    /// </summary>
    public interface IDebugObjectContext
    {
    }
}
