using System;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Base of the widgets that run a command on their context. The command can run while the
    /// widget is ready for its context and <see cref="CanExecuteCommand"/> allows it.
    /// </summary>
    public abstract class CommandWidgetModelBase<TContext> : WidgetModelBase<TContext>, ICommandWidgetModel<TContext>
    {
        protected CommandWidgetModelBase(string id, WidgetCategoryModel category)
            : base(id, category)
        {
        }

        public Action CanExecuteChangedCallback { get; set; }

        /// <summary>
        /// Tells the view that whether the command can run may have changed.
        /// </summary>
        protected Action UpdateWidgetCommand => RaiseCanExecuteChanged;

        public bool CanExecute()
        {
            return IsReadyForContext(Context) && CanExecuteCommand();
        }

        public void Execute()
        {
            if (CanExecute())
            {
                ExecuteCommand();
            }
        }

        public override IWidgetModel<TContext> Clone()
        {
            var clone = (CommandWidgetModelBase<TContext>)base.Clone();
            clone.CanExecuteChangedCallback = null;
            return clone;
        }

        /// <summary>
        /// Whether the command can run on the context; only asked while the widget is ready for it.
        /// </summary>
        protected abstract bool CanExecuteCommand();

        protected abstract void ExecuteCommand();

        private protected override void OnContextReplaced()
        {
            RaiseCanExecuteChanged();
        }

        private void RaiseCanExecuteChanged()
        {
            CanExecuteChangedCallback?.Invoke();
        }
    }
}
