using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evvovik.SettingsExplorer.Client;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The settings explorer's list of sections (part 144). The sections and the settings manager carry WPF image
    /// types, which do not load under Mono, so the list is kept here as the explorer's view model keeps it
    /// (SynchronizeSections): through the explorer's own synchronization of the shown list with the registered one.
    /// </summary>
    public class SettingsExplorerTests
    {
        private static void Synchronize(ObservableCollection<string> shown, IReadOnlyList<(string Key, int OrderHint)> registered)
        {
            var ordered = registered.OrderBy(section => section.OrderHint).Select(section => section.Key).ToList();
            shown.SynchronizeWith(ordered, (a, b) => a == b, out var toRemove, out var toAdd, out _);
            foreach (var section in toRemove)
                shown.Remove(section);
            foreach (var section in toAdd)
                shown.Add(section);
            shown.OrderByExample(ordered, (a, b) => a == b);
        }

        [Fact]
        public void The_explorer_lists_the_registered_sections_by_their_order_hints_and_follows_later_registrations()
        {
            var shown = new ObservableCollection<string>();

            Synchronize(shown, new[] { ("UiWorkspaceSelect_Output", 4), ("UiWorkspaceSelect_General", 1) });
            Assert.Equal(new[] { "UiWorkspaceSelect_General", "UiWorkspaceSelect_Output" }, shown);

            // A module registers the patient section later; a section no longer registered leaves the list.
            Synchronize(shown, new[] { ("UiWorkspaceSelect_Output", 4), ("UiWorkspaceSelect_Patient", 2) });
            Assert.Equal(new[] { "UiWorkspaceSelect_Patient", "UiWorkspaceSelect_Output" }, shown);
        }

        [Fact]
        public void Ordering_by_an_example_with_entries_that_no_shown_item_matches_keeps_the_example_order()
        {
            var shown = new ObservableCollection<string> { "B", "A" };

            shown.OrderByExample(new[] { "X", "A", "B" }, (a, b) => a == b);

            Assert.Equal(new[] { "A", "B" }, shown);
        }
    }
}
