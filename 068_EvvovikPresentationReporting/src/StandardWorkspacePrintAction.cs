/*
 * Print action for media workspaces; SupportedType is IMediaWorkspaceModel and CanExecute always
 * returns true. Before starting the print workflow, Execute may check available memory. That
 * happens only in a 32-bit process and only for objects that implement IPrintable. If memory is
 * short, it publishes a ConfirmMessageEvent and returns without printing. DisplayName comes from
 * localized resources, Icon is a pack URI and Tooltip is never assigned.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Reporting.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Presentation.Reporting
{
    public class StandardWorkspacePrintAction : IPrintAction
    {
        private readonly IPrintWorkflow _printWorkflow;
        private readonly IOwsEventAggregator _eventAggregator;

        public StandardWorkspacePrintAction(IPrintWorkflow printWorkflow, IOwsEventAggregator eventAggregator)
        {
            _printWorkflow = printWorkflow;
            _eventAggregator = eventAggregator;
            DisplayName = Resources.PrintAction_StandardPrinter_Workspace;
            Icon = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconMultiplePrint.png";
        }

        public string DisplayName { get; }

        public string Tooltip { get; private set; }

        public string Icon { get; }

        /// <summary>
        /// The action shows its <see cref="Icon"/> image; it has no brush resource.
        /// </summary>
        public string IconBrushResourceKey => null;

        public Type SupportedType
        {
            get { return typeof(IMediaWorkspaceModel); }
        }

        public bool CanExecute(object toPrint)
        {
            return true;
        }

        public void Execute(object toPrint)
        {
            // The conditions short-circuit in order, so IsEnoughMemoryAvailableToPrintMedia is
            // called only for an IPrintable in a 32-bit process. A 64-bit process, or an object
            // that is not IPrintable, goes straight to the workflow.
            if (toPrint is IPrintable printable && !Environment.Is64BitProcess && !printable.IsEnoughMemoryAvailableToPrintMedia())
            {
                // Unlike DisplayName, the message text is a fixed English string rather than a
                // localized resource.
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage("Not enough memory available to print workspace", null, true));
                return;
            }
            _printWorkflow.Start(toPrint);
        }
    }
}
