using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Common.Commands;
using Xunit;

namespace Presentation.Tests
{
    public class ContextMenuAndCollectionTests
    {
        [Fact]
        public void ItemOnACommand_NeedsBothItsConditionAndTheCommand()
        {
            var commandAllows = true;
            var runs = 0;
            // The command's condition is read again on every IsEnabled, so changing commandAllows
            // takes effect without any notification.
            var command = new OwsUICommand(parameter => runs++, parameter => commandAllows);
            // The item is enabled only while both its own condition, here the parameter being
            // "patient", and the command's condition hold.
            var item = new ContextMenuItem(command: command, commandParameter: "patient", canExecute: parameter => (string)parameter == "patient");

            Assert.True(item.IsEnabled);
            commandAllows = false;
            Assert.False(item.IsEnabled);
            // Executing the command while its condition is false runs nothing, so runs stays at 0.
            item.Command.Execute(item.CommandParameter);
            Assert.Equal(0, runs);
        }

        [Fact]
        public void ItemTooltip_FollowsTheEnabledState()
        {
            var allowed = false;
            // CurrentTooltip shows DisabledStateTooltip while the item is disabled and Tooltip
            // while it is enabled.
            var item = new ContextMenuItem(null, parameter => { }, parameter => allowed) { Tooltip = "Hide", DisabledStateTooltip = "Cannot hide" };

            Assert.Equal("Cannot hide", item.CurrentTooltip);
            allowed = true;
            Assert.Equal("Hide", item.CurrentTooltip);
        }

        [Fact]
        public void OldStyleItem_WithoutAction_IsDisabled_AndHeaderIsText()
        {
            // An item built from display text alone has no action, so it is disabled, and its
            // header is the text itself.
            var item = new ContextMenuItem(display: "Edit", isVisible: () => false);

            Assert.False(item.IsEnabled);
            Assert.False(item.IsVisible);
            Assert.Equal("Edit", item.Header);
        }

        [Fact]
        public void ContextMenuConfig_ReplacesNamedItemsAndOrdersTopChildrenBottom()
        {
            var config = new ContextMenuConfig();
            var bottom = new ContextMenuItem("delete", parameter => { }, parameter => true);
            var bottomAgain = new ContextMenuItem("delete", parameter => { }, parameter => true);
            var top = new ContextMenuItem("first", parameter => { }, parameter => true);
            var child = new ContextMenuItem("child", parameter => { }, parameter => true);

            config.SetContextMenuItem(ContextMenuPosition.Bottom, bottom);
            // An item with the same name replaces the earlier one at that position.
            config.SetContextMenuItem(ContextMenuPosition.Bottom, bottomAgain);
            config.SetContextMenuItem(ContextMenuPosition.Top, top);
            config.Children.Add(child);

            // Items lists top items first, then children, then bottom items.
            Assert.Equal(new[] { top, child, bottomAgain }, config.Items);
        }

        private sealed class Target : IDisposable
        {
            public Target(string source) => Source = source;

            public string Source { get; }

            public bool IsDisposed { get; private set; }

            public void Dispose() => IsDisposed = true;
        }

        [Fact]
        public void Synchronizer_KeepsMovesCreatesAndDisposes()
        {
            var created = 0;
            // The factory counts creations; the error callback is null because no source fails
            // here.
            var synchronizer = new ObservableCollectionSynchronizer<string, Target>(source => { created++; return new Target(source); }, null);

            synchronizer.Synchronize(new[] { "a", "b", "c" });
            var a = synchronizer.ObservableCollection[0];
            var b = synchronizer.ObservableCollection[1];
            // From a, b, c to c, a, d: c and a are moved and kept, b is disposed, and only d is
            // new, so 3 + 1 = 4 creations.
            synchronizer.Synchronize(new[] { "c", "a", "d" });

            Assert.Equal(new[] { "c", "a", "d" }, synchronizer.ObservableCollection.Select(target => target.Source));
            Assert.Same(a, synchronizer.ObservableCollection[1]);
            Assert.True(b.IsDisposed);
            Assert.Equal(4, created);
        }

        [Fact]
        public void Synchronizer_LeavesOutSourcesWhoseViewModelFails()
        {
            var failed = new List<string>();
            var synchronizer = new ObservableCollectionSynchronizer<string, Target>(
                source => source == "bad" ? throw new InvalidOperationException() : new Target(source),
                (source, exception) => failed.Add(source));

            synchronizer.Synchronize(new[] { "a", "bad", "b" });

            Assert.Equal(new[] { "a", "b" }, synchronizer.ObservableCollection.Select(target => target.Source));
            Assert.Equal(new[] { "bad" }, failed);
        }
    }
}
