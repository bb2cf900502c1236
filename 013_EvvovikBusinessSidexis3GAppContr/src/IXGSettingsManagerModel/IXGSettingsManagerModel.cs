/*
 * Publishes settings items in an observable collection, each tagged with a Device, Misc or DB
 * category.
 */
using System.Collections.ObjectModel;

namespace Evvovik.Business.Sidexis3GApp.Contracts.IXGSettingsManagerModel
{
  public interface IXGSettingsManagerModel
  {
    ObservableCollection<IXGSettingsItemModel> Items { get; }
  }

  public enum XGSettingsCategorys
  {
    Device,
    Misc,
    DB,
  }
}
