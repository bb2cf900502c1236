using System;
using System.Collections.Generic;
using VelnoLin.Presentation.Shell.Contracts.Events;
using VelnoLin.Shell.Registration;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Shell.Tests
{
    public class AppCloseRequestTests
    {
        /// <summary>
        /// The shell's configuration, as the start runs it, closes the application on a close request (from the close
        /// workflow's step, a pool thread, or the licence check's refusal): the shutdown is queued on the UI thread. The
        /// shutdown itself is WPF's Application's, so it is not run here.
        /// </summary>
        [Fact]
        public void Close_request_queues_the_applications_shutdown_on_the_ui_thread()
        {
            using (var container = new OwsContainer())
            {
                var uiThread = new QueuingDispatcher();
                container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                container.RegisterSingletonInstance<IUIDispatcherContext>(uiThread);
                var configuration = new ShellBootstrapperConfiguration();
                configuration.ConfigureContainer(container);
                configuration.InitializeComponents(container);

                Assert.Empty(uiThread.Queued);
                container.Resolve<IOwsEventAggregator>().GetEvent<ShellEvents.AppCloseRequest>().Publish(new AppCloseEventPayload(false));

                Assert.Equal("ShutdownApplication", Assert.Single(uiThread.Queued).Method.Name);
            }
        }

        private sealed class QueuingDispatcher : IUIDispatcherContext
        {
            public List<Action> Queued { get; } = new List<Action>();

            public bool IsDispatchRequired => true;

            public void Invoke(Action action) => throw new NotSupportedException();

            public void BeginInvoke(Action action) => Queued.Add(action);
        }
    }
}
