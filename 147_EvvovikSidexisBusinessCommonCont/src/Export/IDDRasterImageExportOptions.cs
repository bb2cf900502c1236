/*
 * Export option telling whether raw data is included for 2D images.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public interface IDDRasterImageExportOptions
    {
        bool IncludeRawdataFor2D { get; }
    }
}
