/*
 * Makes a print preview action runnable as a widget command. A subclass supplies the action, and
 * the widget runs it through its context's interaction context when that context allows it.
 */
using Evvovik.Reporting.Contracts;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Reporting
{
    public abstract class PrintPreviewWidgetBase : CommandWidgetModelBase<PrintMediaModel>
    {
        public abstract PrintPreviewAction PrintPreviewAction { get; }

        protected PrintPreviewWidgetBase(string id, WidgetCategoryModel category)
            : base(id, category)
        {
        }

        protected override bool CanExecuteCommand()
        {
            // If there is no interaction context, the command is disabled instead of throwing.
            return Context.InteractionContext != null && Context.InteractionContext.CanInteract(PrintPreviewAction);
        }

        protected override void ExecuteCommand()
        {
            Context.InteractionContext.Interact(PrintPreviewAction);
        }
    }
}
