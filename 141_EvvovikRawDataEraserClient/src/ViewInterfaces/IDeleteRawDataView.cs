using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.RawDataEraser.Client.ViewInterfaces
{
    /// <summary>
    /// View contract of the raw-data deletion settings page; it clears its cached input when the
    /// settings are discarded.
    /// </summary>
    public interface IDeleteRawDataView : IView<IDeleteRawDataViewModel>, ISettingsCacheHolderView
    {
    }
}
