/*
 * Exposes one export setting: whether orientation markers are applied.
 */
namespace Evvovik.MediaImExport;

public interface IExportDecisionProvider
{
    bool ApplyOrientationMarkers { get; }
}
