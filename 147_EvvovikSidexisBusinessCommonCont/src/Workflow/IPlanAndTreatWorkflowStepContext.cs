/*
 * Context contract that starts planning on a given IVolumeModel.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IPlanAndTreatWorkflowStepContext
    {
        void StartPlanning(IVolumeModel volume);
    }
}
