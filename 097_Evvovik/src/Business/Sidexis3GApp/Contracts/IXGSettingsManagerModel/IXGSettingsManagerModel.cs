/*
 * Settings entries are exposed as an observable collection, which raises change notifications.
 */
namespace Evvovik.Business.Sidexis3GApp.Contracts.IXGSettingsManagerModel
{
    using System.Collections.ObjectModel;

    public interface IXGSettingsManagerModel
    {
        ObservableCollection<IXGSettingsItemModel> Items { get; }
    }
}
