/*
 * Print action for media frame models that passes whatever object it receives straight to the
 * print workflow. CanExecute accepts every input.
 */
namespace Evvovik.Reporting
{
    using System;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using Evvovik.Reporting.Resources.Properties;
    using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

    /// <summary>
    /// Provides the standard printing action for ordinary and external images.
    /// </summary>
    public class StandardImagePrintAction : IPrintAction
    {
        private readonly IPrintWorkflow _printWorkflow;

        public string DisplayName { get; private set; }

        public string Tooltip { get; private set; }

        public string Icon { get; private set; }

        public string IconBrushResourceKey { get; private set; }

        /// <summary>
        /// Tells callers which kind of object this action targets; neither CanExecute nor Execute
        /// checks toPrint against this type.
        /// </summary>
        public Type SupportedType
        {
            get { return typeof(IMediaFrameModel); }
        }

        public bool CanExecute(object toPrint)
        {
            return true;
        }

        public void Execute(object toPrint)
        {
            _printWorkflow.Start(toPrint);
        }
    }
}
