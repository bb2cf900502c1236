namespace VelnoLin.Shell.Contracts.Export
{
    /// <summary>
    /// An export plug-in that prints; kept apart from the exports of the overview.
    /// </summary>
    public interface IPrintPlugin : IExportPlugin
    {
    }
}
