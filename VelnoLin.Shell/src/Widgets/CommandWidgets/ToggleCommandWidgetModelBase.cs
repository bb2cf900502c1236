using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Base of the command widgets shown as a toggle button.
    /// </summary>
    public abstract class ToggleCommandWidgetModelBase<TContext> : CommandWidgetModelBase<TContext>, IToggleCommandWidgetModel<TContext>
    {
        protected ToggleCommandWidgetModelBase(string id, WidgetCategoryModel category)
            : base(id, category)
        {
        }

        public abstract bool IsChecked { get; }
    }
}
