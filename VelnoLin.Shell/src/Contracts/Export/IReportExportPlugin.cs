namespace VelnoLin.Shell.Contracts.Export
{
    /// <summary>
    /// An export plug-in that exports reports; kept apart from the exports of the overview.
    /// </summary>
    public interface IReportExportPlugin : IExportPlugin
    {
    }
}
