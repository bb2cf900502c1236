using System;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using Xunit;

namespace Framework.Tests
{
    public class InteractionToggleWidgetTests
    {
        /// <summary>A workspace that hands interactions on, and takes measurements only while it has frames.</summary>
        private sealed class Workspace : IInteractionHost, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public bool HasFrames { get; set; } = true;

            public IInteraction Interaction { get; private set; } = new NoSpecificInteraction();

            public bool CanHandleInteraction(IInteraction interaction) => interaction is NoSpecificInteraction || HasFrames;

            public void SetInteraction(IInteraction interaction)
            {
                Interaction = interaction;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Interaction)));
            }
        }

        [Fact]
        public void ToolbarToggle_TurnsTheWorkspacesInteractionOnAndOff_AndFollowsChangesFromElsewhere()
        {
            var workspace = new Workspace();
            var widget = new ToggleDistanceMeasurementCommandWidget(new WidgetCategoryModel()) { Context = workspace };
            var commandChanges = 0;
            widget.CanExecuteChangedCallback = () => commandChanges++;

            widget.Execute();
            Assert.IsType<DistanceMeasurementInteraction>(workspace.Interaction);
            Assert.True(widget.IsChecked);

            // Another tool (or Escape) replaces the interaction: the toggle is off and its command is refreshed.
            workspace.SetInteraction(new AngleMeasurementInteraction());
            Assert.False(widget.IsChecked);
            Assert.True(commandChanges > 0);

            // A workspace without frames takes no measurement, but a running one can always be turned off.
            workspace.HasFrames = false;
            Assert.False(widget.CanExecute());
            workspace.SetInteraction(new DistanceMeasurementInteraction());
            Assert.True(widget.CanExecute());
            widget.Execute();
            Assert.IsType<NoSpecificInteraction>(workspace.Interaction);
        }
    }
}
