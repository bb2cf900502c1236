/*
 * Represents one main workflow phase as a bindable item wrapping a command. The constructor stores
 * the command, phase id and display order, then follows the command's CanExecuteChanged. While
 * WorkflowActivated is true, each change copies CanExecute(null) into IsEnabled. Setters raise
 * PropertyChanged for the UI, and derived classes can react to selection through
 * OnIsSelectedChanged.
 */
using System;
using System.ComponentModel;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Commands.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    public class MainWorkflowPhase : INotifyPropertyChanged
    {
        readonly MainWorkflowPhases _phaseId;
        IOwsCommand _command;
        int _displayOrder;
        /// <summary>
        /// Starts enabled, so the phase stays usable until the command first reports a CanExecute
        /// change.
        /// </summary>
        bool _isEnabled = true;
        bool _isSelected;
        bool _isVisible;
        readonly ILogger _logger;
        private bool _workflowActivated;

        public MainWorkflowPhase(ILoggerService loggerService,
            IOwsCommand command,
            MainWorkflowPhases phaseId,
            int displayOrder)
        {
            _logger = loggerService.GetLogger(this.GetType());

            // PropertyChanged can have no subscribers yet inside the constructor, so this
            // assignment raises nothing.
            Command = command;
            _phaseId = phaseId;
            DisplayOrder = displayOrder;
            WorkflowActivated = true;

            Command.CanExecuteChanged += Command_CanExecuteChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public IOwsCommand Command
        {
            get { return _command; }
            internal set
            {
                if (value == _command)
                    return;
                _command = value;
                OnPropertyChanged("Command");
            }
        }

        /// <summary>
        ///     Gets the value indicating the display order of the workflow phase in the set of
        ///     UI items presenting the workflow phases.
        /// </summary>
        public int DisplayOrder
        {
            get { return _displayOrder; }
            // Fixed after construction and raises no PropertyChanged.
            private set { _displayOrder = value; }
        }

        public virtual bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled)
                    return;
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected)
                    return;
                _isSelected = value;
                // Derived classes see the new value before bound listeners are notified.
                OnIsSelectedChanged();
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Unlike the other setters there is no equality guard, so assigning the same value
                // still raises PropertyChanged.
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public MainWorkflowPhases PhaseId
        {
            get { return _phaseId; }
        }

        public bool WorkflowActivated
        {
            get { return _workflowActivated; }
            set
            {
                if (value == _workflowActivated)
                    return;

                // Raises no PropertyChanged; it only gates whether CanExecuteChanged updates
                // IsEnabled.
                _workflowActivated = value;
            }
        }

        #endregion

        #region Events

        protected virtual void OnIsSelectedChanged()
        {
        }

        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
                return;
            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Command_CanExecuteChanged(object sender, EventArgs eventArgs)
        {
            // When deactivated, IsEnabled keeps whatever value it last had.
            if (!WorkflowActivated) return;

            // Queries the current Command with a null parameter, not the event's sender.
            IsEnabled = Command.CanExecute(null);
        }
    }
}
