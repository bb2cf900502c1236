/*
 * Groups three read-write presentation settings: the ceph projection type, the focus point line
 * thickness and the graphic performance mode.
 */
namespace Evvovik.Business.Sidexis3GApp.Contracts.Settings
{
    using Evvovik.Sidexis.Business.Common.Configuration;

    public interface IPresentationSettingsConfigModel
    {
        CephProjectionType CephProjectionType { get; set; }
        int FocusPointLineThickness { get; set; }
        GraphicPerformanceMode PerformanceMode { get; set; }
    }
}
