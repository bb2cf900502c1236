/*
 * Builds volume adjustment screen models from services it receives once, adding the volume and
 * processing token of each request. Each Create call constructs a new screen model. That
 * constructor already disables workflow changes, subscribes to layout events and takes the bottom
 * panel out, so a session is active as soon as Create returns. Only OnConfirmCommand,
 * OnCancelCommand or a workspace change undo these steps.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

// ReSharper disable once CheckNamespace
namespace Evvovik.Business.VolumeAdjustment
{
    public class VolumeAdjustmentScreenModelFactory :IVolumeAdjustmentScreenModelFactory
    {
        private readonly ILoggerService _loggerService;
        private readonly ILayoutManager _layoutManager;
        private readonly IOwsCategorizedConfiguration _configuration;
        private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IWorkflowManager _workflowManager;

        public VolumeAdjustmentScreenModelFactory(ILoggerService loggerService, ILayoutManager layoutManager, IOwsCategorizedConfiguration configuration, ISidexisMediaFrameFactory mediaFrameFactory, IOwsEventAggregator eventAggregator, IWorkflowManager workflowManager)
        {
            _loggerService = loggerService;
            _layoutManager = layoutManager;
            _configuration = configuration;
            _mediaFrameFactory = mediaFrameFactory;
            _eventAggregator = eventAggregator;
            _workflowManager = workflowManager;
        }

        public IVolumeAdjustmentScreenModel Create(IVolumeModel volume, ProcessingToken<PanoramaRegionEditorResult> processingToken)
        {
            // The screen model takes the workflow manager third, ahead of the configuration, which
            // differs from the order of this factory's constructor.
            return new VolumeAdjustmentScreenModel(_loggerService, _layoutManager, _workflowManager , _configuration, _mediaFrameFactory, _eventAggregator, volume, processingToken);
        }
    }
}
