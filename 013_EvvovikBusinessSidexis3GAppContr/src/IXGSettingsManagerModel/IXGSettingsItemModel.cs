/*
 * Describes one settings entry by icon, name, help text and category, plus an Execute action.
 */
namespace Evvovik.Business.Sidexis3GApp.Contracts.IXGSettingsManagerModel
{
  public interface IXGSettingsItemModel
  {
    string IconPath { get; }
    string Name { get; }
    IXGSettingsItemHelpText Description { get; }
    XGSettingsCategorys Category { get; }

    void Execute();
  }
}
