using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.Settings
{
    /// <summary>
    /// The settings page of the presentation settings.
    /// </summary>
    public interface IPresentationSettingsConfigView : IView<IPresentationSettingsConfigViewModel>
    {
    }
}
