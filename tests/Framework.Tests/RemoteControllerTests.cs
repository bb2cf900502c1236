using System;
using Business.Tests;
using Evvovik.Api.Common.V2.RemoteControl;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The common API V2's remote controller (022), as an add-on drives it; its actions run on the UI dispatcher, here
    /// at once.
    /// </summary>
    public class RemoteControllerTests
    {
        [Fact]
        public void RemoteAction_WhenTheSessionHasNoCurrentWorkspace_DoesNothing()
        {
            var session = ProxyFake<IMediaSessionModel>.Create();
            // The controller type is loaded by name; true makes Type.GetType throw when it cannot
            // be found instead of returning null.
            var controller = (IRemoteController)Activator.CreateInstance(
                Type.GetType("Evvovik.Api.Common.V2.Internal.RemoteControl.RemoteController, Evvovik.Api.Common.V2.Internal", true),
                ProxyFake<IUIDispatcherContext>.Create(("BeginInvoke", args => { ((Action)args[0])(); return null; })),
                ProxyFake<IMediaSessionManager>.Create(("get_CurrentMediaSession", _ => session)),
                null,
                LoggerService.GetInstance(),
                ProxyFake<IMainWorkflowPhaseModel>.Create(("get_ActiveMainWorkflowPhase", _ => MainWorkflowPhases.NoPhase)),
                new ILayoutableFrameAdapter[0]);

            // No assertion: the test passes if this call does not throw while the session fake has
            // no current workspace set.
            controller.CloseCurrentFrame();
        }
    }
}
