/*
 * Describes one settings entry: an icon path, a name, help text with TattleId and TattleModule,
 * one of three categories, and an Execute action.
 */
namespace Evvovik.Business.Sidexis3GApp.Contracts.IXGSettingsManagerModel
{
    public enum XGSettingsCategorys { Device, Misc, DB }

    public interface IXGSettingsItemHelpText
    {
        string HelpText { get; }
        string TattleId { get; }
        string TattleModule { get; }
    }

    public interface IXGSettingsItemModel
    {
        string IconPath { get; }
        string Name { get; }
        IXGSettingsItemHelpText Description { get; }
        XGSettingsCategorys Category { get; }
        void Execute();
    }
}
