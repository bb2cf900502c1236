using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using Xunit;

namespace Shell.Tests
{
    public class SettingsManagerTests
    {
        // SettingsManager and Section expose WPF image types and cannot be loaded under Mono, so
        // their keeping logic is tested through the collections they delegate to.

        [Fact]
        public void Sections_are_kept_by_key_and_shared_by_modules()
        {
            var sections = new KeyedRegistry<string>();

            // The factory runs only when the key is absent; the out flag tells whether it did.
            var general = sections.GetOrAdd("UiWorkspaceSelect_General", () => "general", out var createdGeneral);
            // The key exists, so the "other" factory is never called and the first value is
            // returned.
            var again = sections.GetOrAdd("UiWorkspaceSelect_General", () => "other", out var createdAgain);
            var output = sections.GetOrAdd("UiWorkspaceSelect_Output", () => "output", out _);

            Assert.True(createdGeneral);
            Assert.False(createdAgain);
            Assert.Same(general, again);
            Assert.Same(output, sections.Get("UiWorkspaceSelect_Output"));
            // An unknown key gives null, not an exception.
            Assert.Null(sections.Get("UiWorkspaceSelect_Unknown"));
            // Items keep the order in which the keys were first added.
            Assert.Equal(new[] { "general", "output" }, sections.Items);
        }

        [Fact]
        public void Categories_are_added_by_key_and_removed()
        {
            var categories = new CategoryCollection();
            var changes = 0;
            categories.Changed += () => changes++;
            var first = new Category("Site", "Site", 10, false) { StationSpecificContent = CreateContent() };
            var replaced = new Category("Site", "Site", 10, true) { GlobalContent = CreateContent() };
            var user = new Category("User", "User", 30, false);

            categories.Add(first);
            categories.Add(user);
            // A category with a key already present replaces the earlier one in its place:
            // replaced stays ahead of user.
            categories.Add(replaced);

            Assert.Equal(new ICategory[] { replaced, user }, categories.Items);
            // The replaced instance is no longer held, so removing it returns false although a
            // category with its key remains.
            Assert.False(categories.Remove(first));
            Assert.True(categories.Remove(user));
            Assert.Equal(new ICategory[] { replaced }, categories.Items);
            // Three adds, including the replacement, and one successful remove give 3 + 1 = 4; the
            // failed remove raises nothing.
            Assert.Equal(4, changes);
        }

        [Fact]
        public void Content_builds_its_view_on_reset_and_drops_it_on_close()
        {
            var calls = new List<string>();
            var built = 0;
            // The factory numbers each view it builds, so "view2" later shows that a new view was
            // built.
            IContent content = new Content(() => "view" + ++built, c => calls.Add("save"), c => calls.Add("reset"), c => calls.Add("close"));

            Assert.Null(content.View);

            content.Reset();
            Assert.Equal("view1", content.View);

            content.IsModified = true;
            content.Save();
            Assert.False(content.IsModified);

            content.Reset();
            // A second Reset keeps the view that is already built.
            Assert.Equal("view1", content.View);

            content.Close();
            Assert.Null(content.View);

            content.Reset();
            Assert.Equal("view2", content.View);
            // Every Reset, Save and Close calls its own callback in the order of the calls.
            Assert.Equal(new[] { "reset", "save", "reset", "close", "reset" }, calls);
        }

        [Fact]
        public void Content_is_invalid_while_it_has_a_validation_error_and_reset_clears_edits()
        {
            // The save and reset callbacks are null here; Reset is still expected to work.
            var content = new Content(() => new object(), null, null);
            var changed = new List<string>();
            content.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);

            content.ValidationError = "Directory missing";
            content.IsModified = true;
            Assert.False(content.IsValid);

            // Reset clears both the validation error and the modified flag, and raises a change
            // for IsValid.
            content.Reset();

            Assert.True(content.IsValid);
            Assert.False(content.IsModified);
            Assert.Contains(nameof(IContent.IsValid), changed);
        }

        private static Content CreateContent()
        {
            return new Content(() => new object(), c => { }, c => { });
        }
    }
}
