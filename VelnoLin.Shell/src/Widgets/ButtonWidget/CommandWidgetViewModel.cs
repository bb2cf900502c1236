using System;
using System.Windows.Input;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    /// <summary>
    /// View model of a command widget's button: the command runs the widget, the tool tip follows
    /// whether it can run.
    /// </summary>
    public class CommandWidgetViewModel<TContext> : ViewModelBase, IWidgetViewModel
    {
        private readonly WidgetCommand _command;

        public CommandWidgetViewModel(ICommandWidgetModel<TContext> widgetModel, CommandWidgetVisualizationInfo visualizationInfo)
        {
            Model = widgetModel;
            // A null info is replaced by empty defaults, so the properties below need no null
            // check.
            VisualizationInfo = visualizationInfo ?? new CommandWidgetVisualizationInfo();
            _command = new WidgetCommand(this);
            if (Model != null)
            {
                // The model keeps one callback. A second view model over the same model replaces
                // this one, and only the last one is refreshed.
                Model.CanExecuteChangedCallback = UpdateWidgetCommand;
            }
        }

        public ICommandWidgetModel<TContext> Model { get; }

        public string Id => Model?.Id;

        public CommandWidgetVisualizationInfo VisualizationInfo { get; }

        public ICommand Command => _command;

        public virtual string Icon => VisualizationInfo.Icon;

        public string DisclosureIcon => VisualizationInfo.DisclosureIcon;

        public string Name => VisualizationInfo.Name;

        /// <summary>
        /// Evaluated on every read; nothing is cached.
        /// </summary>
        public bool IsEnabled => Model != null && Model.CanExecute();

        /// <summary>
        /// Parsed as IsEnabled ? ToolTip : (DisabledToolTip ?? ToolTip). A widget registered
        /// without a disabled tool tip shows the enabled one while disabled.
        /// </summary>
        public string ToolTip => IsEnabled ? VisualizationInfo.ToolTip : VisualizationInfo.DisabledToolTip ?? VisualizationInfo.ToolTip;

        public bool IsToggle => VisualizationInfo.IsToggle;

        /// <summary>
        /// False for a model that does not implement the toggle interface, even if IsToggle is set.
        /// </summary>
        public bool IsChecked => Model is IToggleCommandWidgetModel<TContext> toggle && toggle.IsChecked;

        public WidgetCategoryViewModel Category => VisualizationInfo.Category;

        public WidgetPresentationSize PresentationSize => VisualizationInfo.PresentationSize;

        /// <summary>
        /// Refreshes what depends on whether the widget can run.
        /// </summary>
        protected virtual void UpdateWidgetCommand()
        {
            // The command comes first, so the button's enabled state is current before the bound
            // properties are re-read.
            _command.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(ToolTip));
            RaisePropertyChanged(nameof(IsChecked));
        }

        protected override void Dispose(bool isDisposing)
        {
            // The callback is cleared only if it is still this instance's. Another view model may
            // have replaced it, and clearing that one would stop its updates. Delegates compare by
            // target and method.
            if (Model != null && Model.CanExecuteChangedCallback == (Action)UpdateWidgetCommand)
            {
                Model.CanExecuteChangedCallback = null;
            }

            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Not tied to CommandManager: CanExecuteChanged fires only through RaiseCanExecuteChanged.
        /// </summary>
        private sealed class WidgetCommand : ICommand
        {
            private readonly CommandWidgetViewModel<TContext> _owner;

            public WidgetCommand(CommandWidgetViewModel<TContext> owner)
            {
                _owner = owner;
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return _owner.IsEnabled;
            }

            public void Execute(object parameter)
            {
                // Runs without checking CanExecute. With a null model, only the refresh happens.
                _owner.Model?.Execute();
                // Refreshes after every run, so the toggle and enabled state follow the result
                // even if the model reports no change.
                _owner.UpdateWidgetCommand();
            }

            public void RaiseCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
