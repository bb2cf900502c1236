using System;
using VelnoLin.Business.Provisioning.StateData;

namespace VelnoLin.Business.Provisioning.WizardEngine.Execution
{
    /// <summary>
    /// One page of a wizard: its descriptor, view model, where its state data comes from and the
    /// logic run on entering and leaving it.
    /// </summary>
    public class WizardStepRegistration<TWizardStateData>
    {
        public WizardStepRegistration(
            WizardStepDescriptor descriptor,
            IWizardStepViewModel viewModel,
            Func<TWizardStateData, IStateData> acquireStateData,
            EnterWizardStepHandler<TWizardStateData> enter,
            LeaveWizardStepHandler<TWizardStateData> leave)
        {
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            AcquireStateData = acquireStateData ?? throw new ArgumentNullException(nameof(acquireStateData));
            Enter = enter ?? throw new ArgumentNullException(nameof(enter));
            Leave = leave;
        }

        public WizardStepDescriptor Descriptor { get; }

        public IWizardStepViewModel ViewModel { get; }

        public Func<TWizardStateData, IStateData> AcquireStateData { get; }

        public EnterWizardStepHandler<TWizardStateData> Enter { get; }

        /// <summary>
        /// May be null: leaving the page then needs no logic.
        /// </summary>
        public LeaveWizardStepHandler<TWizardStateData> Leave { get; }
    }
}
