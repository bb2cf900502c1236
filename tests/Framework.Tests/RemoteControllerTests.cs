using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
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
            var session = Fake<IMediaSessionModel>.Create(call => null);
            var controller = (IRemoteController)Activator.CreateInstance(
                Type.GetType("Evvovik.Api.Common.V2.Internal.RemoteControl.RemoteController, Evvovik.Api.Common.V2.Internal", true),
                Fake<IUIDispatcherContext>.Create(call => { ((Action)call.Args[0])(); return null; }),
                Fake<IMediaSessionManager>.Create(call => call.MethodName == "get_CurrentMediaSession" ? session : null),
                null,
                LoggerService.GetInstance(),
                Fake<IMainWorkflowPhaseModel>.Create(call => MainWorkflowPhases.NoPhase),
                new ILayoutableFrameAdapter[0]);

            controller.CloseCurrentFrame();
        }

        /// <summary>An interface stand-in whose members answer through one function (null for the default).</summary>
        private sealed class Fake<T> : RealProxy where T : class
        {
            private readonly Func<IMethodCallMessage, object> _answer;

            private Fake(Func<IMethodCallMessage, object> answer) : base(typeof(T))
            {
                _answer = answer;
            }

            public static T Create(Func<IMethodCallMessage, object> answer) => (T)new Fake<T>(answer).GetTransparentProxy();

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                try
                {
                    var result = _answer(call);
                    if (result == null && returnType.IsValueType && returnType != typeof(void))
                    {
                        result = Activator.CreateInstance(returnType);
                    }

                    return new ReturnMessage(returnType == typeof(void) ? null : result, null, 0, call.LogicalCallContext, call);
                }
                catch (Exception exception)
                {
                    return new ReturnMessage(exception, call);
                }
            }
        }
    }
}
