/*
 * Keeps the services that every volume-adjustment screen needs and builds one
 * VolumeAdjustmentScreenModel for each volume and processing token passed to Create. Each call
 * runs the screen model's constructor, which changes the layout and disables workflow phase
 * changes. Each created model should therefore end with a confirm or a cancel, which undoes those
 * changes.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Callbacks;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.VolumeAdjustment
{
    public class VolumeAdjustmentScreenModelFactory
    {
        private readonly ILoggerService _loggerService;
        private readonly ILayoutManager _layoutManager;
        private readonly IOwsCategorizedConfiguration _configuration;
        private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
        private readonly IWorkflowManager _workflowManager;

        public VolumeAdjustmentScreenModelFactory(ILoggerService loggerService, ILayoutManager layoutManager, IOwsCategorizedConfiguration configuration, ISidexisMediaFrameFactory mediaFrameFactory, IWorkflowManager workflowManager)
        {
            _loggerService = loggerService;
            _layoutManager = layoutManager;
            _configuration = configuration;
            _mediaFrameFactory = mediaFrameFactory;
            _workflowManager = workflowManager;
        }

        public VolumeAdjustmentScreenModel Create(IVolumeModel volume, ProcessingToken<IVolumeModel> processingToken)
        {
            // The same service instances go to every screen model. Only the volume and the token
            // differ between calls.
            return new VolumeAdjustmentScreenModel(_loggerService, _layoutManager, _workflowManager, _configuration, _mediaFrameFactory, volume, processingToken);
        }
    }
}
