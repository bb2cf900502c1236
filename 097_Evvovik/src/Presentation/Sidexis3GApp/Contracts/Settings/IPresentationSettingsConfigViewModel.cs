using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;

namespace Evvovik.Presentation.Sidexis3GApp.Contracts.Settings
{
    /// <summary>
    /// Shows and edits the presentation settings of the model set on it.
    /// </summary>
    public interface IPresentationSettingsConfigViewModel : IViewModel<IPresentationSettingsConfigModel>
    {
    }
}
