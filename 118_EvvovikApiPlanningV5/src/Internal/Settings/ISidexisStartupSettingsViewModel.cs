/*
 * Describes a bindable settings view over ISidexisStartupSettingsModel, exposing display texts, an
 * API V5 toggle and change flags, and announcing changes through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace Evvovik.Api.Planning.V5.Internal.Settings
{
    public interface ISidexisStartupSettingsViewModel : INotifyPropertyChanged
    {
        ISidexisStartupSettingsModel Model { get; }

        string ExtensionModulesText { get; }

        string NorvalinSuiteText { get; }

        string IsApiV5EnabledCheckedText { get; }

        bool IsApiV5Enabled { get; set; }

        string IsApiV5EnabledUncheckedText { get; }

        bool IsModified { get; }

        /// <summary>
        /// Has a setter, unlike IsModified, so callers may set or clear it.
        /// </summary>
        bool IsRestartRequired { get; set; }

        string NoteText { get; }

        void Load();

        void Save();
    }
}
