/*
 * Command widget model that runs a given action, is always executable and is ready for any
 * context.
 */
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using System;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    class WrappingIconWidgetModel : CommandWidgetModelBase<object>
    {
        private readonly Action _execute;

        public WrappingIconWidgetModel(Action execute)
            : base(Guid.NewGuid().ToString("D"), new WidgetCategoryModel { Type = WidgetCategories.Interactive })
        {
            _execute = execute;
        }

        protected override bool CanExecuteCommand()
        {
            return true;
        }

        protected override void ExecuteCommand()
        {
            _execute();
        }

        public override bool IsReadyForContext(object context)
        {
            return true;
        }
    }
}
