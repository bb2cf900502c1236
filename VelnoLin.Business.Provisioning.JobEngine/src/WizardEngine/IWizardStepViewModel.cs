using VelnoLin.Business.Provisioning.StateData;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    /// A wizard page as the engine sees it: it shows and edits one state data object.
    /// </summary>
    public interface IWizardStepViewModel
    {
        IStateData GetStateData();

        void SetStateData(IStateData stateData);
    }
}
