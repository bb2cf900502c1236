using System.Collections.Generic;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Help;
using VelnoLin.Tools.Context;
using Xunit;

namespace Shell.Tests
{
    public class HelpManagerTests
    {
        [Fact]
        public void Context_help_registered_by_a_view_opens_for_its_description()
        {
            var opened = new List<string>();
            // The callback records each open as "file#keyword", so one string shows both the file
            // and the keyword that reached it.
            var helpManager = new HelpManager((item, keyword) => opened.Add(item.HelpFileName + "#" + keyword));
            var view = new LayoutableView(new object(), ContextCategory.HomeScreen, helpManager, "Home");

            view.RegisterContextHelp("help.chm", "Help", "home");
            helpManager.ShowContextHelpItem("Home");
            // An explicit keyword replaces the one given at registration: this call opens
            // "help.chm#other", not "help.chm#home".
            helpManager.ShowContextHelpItem("Home", "other");
            // A description with no registered help opens nothing, so the expected list has only
            // two entries.
            helpManager.ShowContextHelpItem("Unknown");

            Assert.Equal(new[] { "help.chm#home", "help.chm#other" }, opened);
        }

        [Fact]
        public void Global_help_items_are_listed_once_in_registration_order()
        {
            var helpManager = new HelpManager((item, keyword) => { });

            helpManager.RegisterGlobalHelpItem("help.chm", "Help");
            helpManager.RegisterGlobalHelpItem("guide.pdf", "Quick guide");
            // The same file and title registered again are expected to add no second entry, and
            // the first keeps its place.
            helpManager.RegisterGlobalHelpItem("help.chm", "Help");

            Assert.Equal(new[] { "Help", "Quick guide" }, System.Linq.Enumerable.Select(helpManager.AvailableGlobalHelpItems, item => item.Title));
        }
    }
}
