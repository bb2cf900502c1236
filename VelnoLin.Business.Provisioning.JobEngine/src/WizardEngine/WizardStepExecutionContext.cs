using System;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    /// What the enter and leave logic of a page sees: the wizard state data (the model), the
    /// page currently active, the transition steps, the user notifications and the controller to
    /// move the wizard elsewhere.
    /// </summary>
    public class WizardStepExecutionContext<TWizardStateData>
    {
        private readonly Func<IWizardStepViewModel> _currentlyActiveWizardStepViewModel;

        public WizardStepExecutionContext(
            ILogger logger,
            TWizardStateData wizardStateData,
            ITransitionStepProvider transitionStepProvider,
            IWizardLocalizedInfoProvider wizardLocalizedInfoProvider,
            IWizardStepController wizardStepController,
            Func<IWizardStepViewModel> currentlyActiveWizardStepViewModel)
        {
            Logger = logger;
            WizardStateData = wizardStateData;
            TransitionStepProvider = transitionStepProvider;
            WizardLocalizedInfoProvider = wizardLocalizedInfoProvider;
            WizardStepController = wizardStepController;
            _currentlyActiveWizardStepViewModel = currentlyActiveWizardStepViewModel ?? throw new ArgumentNullException(nameof(currentlyActiveWizardStepViewModel));
        }

        public ILogger Logger { get; }

        public TWizardStateData WizardStateData { get; }

        public ITransitionStepProvider TransitionStepProvider { get; }

        public IWizardLocalizedInfoProvider WizardLocalizedInfoProvider { get; }

        public IWizardStepController WizardStepController { get; }

        /// <summary>
        /// The page being entered (in enter logic) or left (in leave logic).
        /// </summary>
        public IWizardStepViewModel CurrentlyActiveWizardStepViewModel => _currentlyActiveWizardStepViewModel();
    }
}
