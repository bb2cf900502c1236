/*
 * Identifiable target for one volume export: a directory and the exported media name.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    using VelnoLin.Tools;

    public interface IVolumeExportDescriptor : IIdentifyable
    {
        string ExportDirectory { get; }
        string ExportedMediaName { get; }
    }
}
