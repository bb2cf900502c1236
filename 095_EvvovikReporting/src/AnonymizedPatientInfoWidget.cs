/*
 * Toggle widget that flips the patient-info anonymization flag on its print media context. It
 * shows as checked only when that flag is set, and as unchecked when there is no context.
 */
namespace Evvovik.Reporting
{
    using VelnoLin.Shell.Widgets.CommandWidgets;

    public class AnonymizedPatientInfoWidget : ToggleCommandWidgetModelBase<PrintMediaModel>
    {
        public override bool IsChecked
        {
            get { return Context?.IsPatientInfoAnonymized ?? false; }
        }

        protected override bool CanExecuteCommand()
        {
            return true;
        }

        protected override void ExecuteCommand()
        {
            // Flips the flag in place, then requests a widget update so IsChecked is read again.
            Context?.InvokeOnInstanceIfNotNull(printMediaModel => printMediaModel.IsPatientInfoAnonymized = !printMediaModel.IsPatientInfoAnonymized);
            UpdateWidgetCommand.InvokeIfNotNull();
        }
    }
}
