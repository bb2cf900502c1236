/*
 * Base for print preview commands where each subclass names one PrintPreviewAction that is passed
 * to the context's interaction context.
 */
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.CommandWidgets;
using Evvovik.Business.Reporting.Contracts;

namespace Evvovik.Business.Reporting
{
    public abstract class PrintPreviewWidgetBase : CommandWidgetModelBase<IPrintMediaModel>, IPrintPreviewWidget
    {
        protected PrintPreviewWidgetBase(string id, WidgetCategoryModel category) : base(id, category)
        {
        }

        protected override bool CanExecuteCommand()
        {
            return Context.InteractionContext != null && Context.InteractionContext.CanInteract(PrintPreviewAction);
        }

        /// <summary>
        /// Interact is called without a null check, so this relies on CanExecuteCommand having
        /// returned true.
        /// </summary>
        protected override void ExecuteCommand() => Context.InteractionContext.Interact(PrintPreviewAction);

        public abstract PrintPreviewAction PrintPreviewAction { get; }
    }
}
