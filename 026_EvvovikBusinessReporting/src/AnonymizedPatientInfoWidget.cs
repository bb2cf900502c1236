using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Business.Reporting
{
    /// <summary>
    /// Toggles whether the printout hides the patient's identity.
    /// </summary>
    public class AnonymizedPatientInfoWidget : ToggleCommandWidgetModelBase<IPrintMediaModel>
    {
        public AnonymizedPatientInfoWidget(WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_AnonymizedPatientInfo, category)
        {
        }

        /// <summary>
        /// Reads as unchecked when no print model is attached.
        /// </summary>
        public override bool IsChecked => Context?.IsPatientInfoAnonymized ?? false;

        protected override bool CanExecuteCommand()
        {
            return true;
        }

        protected override void ExecuteCommand()
        {
            // Flips the flag on the print model, then refreshes the command so the toggle state is read again.
            Context.InvokeOnInstanceIfNotNull(printMediaModel => printMediaModel.IsPatientInfoAnonymized = !printMediaModel.IsPatientInfoAnonymized);
            UpdateWidgetCommand.InvokeIfNotNull();
        }
    }
}
