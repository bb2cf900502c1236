/*
 * Print action for single media frames. SupportedType is IMediaFrameModel, CanExecute always
 * returns true, and Execute passes the object straight to the print workflow. DisplayName comes
 * from localized resources and Icon is a pack URI. Tooltip is never assigned, so it stays null.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Presentation.Reporting
{
    public class StandardImagePrintAction : IPrintAction
    {
        private readonly IPrintWorkflow _printWorkflow;

        public StandardImagePrintAction(IPrintWorkflow printWorkflow)
        {
            _printWorkflow = printWorkflow;
            DisplayName = Evvovik.Reporting.Resources.Properties.Resources.PrintAction_StandardPrinter_Image;
            Icon = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconSinglePrint.png";
        }

        public string DisplayName { get; private set; }

        public string Tooltip { get; private set; }

        public string Icon { get; private set; }

        /// <summary>
        /// The action shows its <see cref="Icon"/> image; it has no brush resource.
        /// </summary>
        public string IconBrushResourceKey => null;

        public Type SupportedType
        {
            get { return typeof(IMediaFrameModel); }
        }

        /// <summary>
        /// Accepts any object; it does not check toPrint against SupportedType.
        /// </summary>
        public bool CanExecute(object toPrint)
        {
            return true;
        }

        /// <summary>
        /// Starts the workflow with the object exactly as received.
        /// </summary>
        public void Execute(object toPrint)
        {
            _printWorkflow.Start(toPrint);
        }
    }
}
