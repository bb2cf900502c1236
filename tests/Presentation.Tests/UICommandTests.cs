using System;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using Xunit;

namespace Presentation.Tests
{
    public class UICommandTests
    {
        [Fact]
        public void Execute_DoesNothingWhileCanExecuteIsFalse()
        {
            var allowed = false;
            var runs = 0;
            var command = new OwsUICommand(() => runs++, () => allowed);

            // Ignored while CanExecute is false: runs stays 0.
            command.Execute(null);
            allowed = true;
            // The predicate is evaluated on every Execute, not cached.
            command.Execute(null);

            Assert.Equal(1, runs);
            Assert.True(command.CanExecute(null));
        }

        [Fact]
        public void WithoutCanExecute_CommandCanAlwaysExecute_AndGetsTheParameter()
        {
            object received = null;
            var command = new OwsUICommand(parameter => received = parameter);

            command.Execute("x");

            Assert.True(command.CanExecute(null));
            Assert.Equal("x", received);
        }

        [Fact]
        public void RaiseCanExecuteChanged_RaisesTheEventUntilUnsubscribed()
        {
            var command = new OwsUICommand(() => { });
            var raised = 0;
            EventHandler handler = (sender, args) => raised++;
            command.CanExecuteChanged += handler;

            command.RaiseCanExecuteChanged();
            command.CanExecuteChanged -= handler;
            // Raised after unsubscribing, so it must not be counted.
            command.RaiseCanExecuteChanged();

            Assert.Equal(1, raised);
        }

        [Fact]
        public void TypedCommand_ConvertsTextParameters()
        {
            double received = 0;
            ICommand command = new OwsUICommand<double>(value => received = value, value => value > 0);

            // The text "2.5" is converted to the double 2.5.
            command.Execute("2.5");

            Assert.Equal(2.5, received);
            // "-1" converts, and then the predicate rejects it.
            Assert.False(command.CanExecute("-1"));
        }

        [Fact]
        public void TypedCommand_RejectsParametersItCannotConvert()
        {
            var runs = 0;
            ICommand command = new OwsUICommand<int>(value => runs++);

            Assert.False(command.CanExecute("not a number"));
            // An unconvertible parameter is skipped without the action running and without
            // throwing.
            command.Execute(new object());

            Assert.Equal(0, runs);
        }

        [Fact]
        public void TypedCommand_NullStandsForDefault()
        {
            // Starts at -1 so a passed default(int) of 0 can be told apart.
            var received = -1;
            ICommand command = new OwsUICommand<int>(value => received = value);

            command.Execute(null);

            Assert.Equal(0, received);
        }
    }
}
