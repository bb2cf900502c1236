using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Common.V1.RemoteControl;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Common.V1.Internal.RemoteControl
{
    /// <summary>
    /// The first API version's remote controller: the second version's.
    /// </summary>
    internal class RemoteController : V2.Internal.RemoteControl.RemoteController, IRemoteController
    {
        /// <summary>
        /// Forwards every dependency unchanged and adds no members, so both API versions share the
        /// base's behaviour.
        /// </summary>
        public RemoteController(
            IUIDispatcherContext dispatcherContext,
            IMediaSessionManager mediaSessionManager,
            IFilterLocator filterLocator,
            ILoggerService loggerService,
            IMainWorkflowPhaseModel mainWorkflowPhaseModel,
            IEnumerable<ILayoutableFrameAdapter> layoutableFrameAdapters)
            : base(dispatcherContext, mediaSessionManager, filterLocator, loggerService, mainWorkflowPhaseModel, layoutableFrameAdapters)
        {
        }
    }
}
