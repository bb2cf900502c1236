namespace Evvovik.Reporting
{
    using System;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

    /// <summary>
    /// Provides the ordinary printing action for a compound media model containing all related frames.
    /// </summary>
    public class StandardWorkspacePrintAction : IPrintAction
    {
        private readonly IPrintWorkflow _printWorkflow;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly string _displayName;
        private string _tooltip;
        private readonly string _icon;
        private readonly string _iconBrushResourceKey;

        /// <summary>
        /// Gets the name of the action that will be displayed to the user.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// Gets the description of the action to be used as a tooltip if that is appropriate.
        /// </summary>
        public string Tooltip
        {
            get { return _tooltip; }
            // Assigns only when the value differs, so repeated identical sets leave the field
            // untouched.
            private set
            {
                if (_tooltip != value)
                {
                    _tooltip = value;
                }
            }
        }

        /// <summary>
        /// Gets the name of the icon (part of a resource dictionary) that is used for the action.
        /// </summary>
        public string Icon
        {
            get { return _icon; }
        }

        /// <summary>
        /// Gets a resource that contains a brush that will be used for the action's icon.
        /// </summary>
        public string IconBrushResourceKey
        {
            get { return _iconBrushResourceKey; }
        }

        /// <summary>
        /// The action is offered for media workspace models, letting the whole compound model with
        /// all its frames be printed at once.
        /// </summary>
        public Type SupportedType
        {
            get { return typeof(IMediaWorkspaceModel); }
        }

        /// <summary>
        /// Always executable, so the argument is never inspected here; any object, including null,
        /// goes straight to the print workflow.
        /// </summary>
        public bool CanExecute(object toPrint)
        {
            return true;
        }

        public void Execute(object toPrint)
        {
            // Printing is delegated entirely to the workflow; this action holds no printing state
            // of its own.
            _printWorkflow.Start(toPrint);
        }
    }
}
