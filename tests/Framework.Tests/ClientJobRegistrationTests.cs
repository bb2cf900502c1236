using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Registration;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Services the loaded modules take, as the start's configurations register them.
    /// </summary>
    public class ClientJobRegistrationTests
    {
        [Fact]
        public void AppClosable_IsThePatientManagersCheck_RefusingWhileThePatientIsProtected()
        {
            using (var container = new OwsContainer())
            {
                container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                new PatientManagementBootstrapperConfiguration().ConfigureContainer(container);

                // The closable check resolved here is the patient manager's own, as the next
                // line's protection shows.
                var closable = container.Resolve<IAppClosable>();
                Assert.True(closable.IsAppClosable());
                // Disposing the protection lifts it, so closing is allowed again after the block.
                using (container.Resolve<IPatientClosable>().EnterPatientCloseProtection("saving"))
                {
                    Assert.False(closable.IsAppClosable());
                }

                Assert.True(closable.IsAppClosable());
            }
        }

        [Fact]
        public void SessionIcons_RegisteredByAModule_AreWhatTheGalleriesRead()
        {
            using (var container = new OwsContainer())
            {
                new MediaSessionBootstrapperConfiguration().ConfigureContainer(container);
                var icon = new Uri("file:///Resources/IconLightdesk.png", UriKind.Absolute);

                container.Resolve<IMediaSessionIconRegistrar>().RegisterIconForWorkspaceType("Lightdesk", icon);

                // Resolved a second time; the galleries read the same registrar that the module
                // registered into.
                var gallery = container.Resolve<IMediaSessionIconRegistrar>();
                Assert.Equal(icon, gallery.GetIconForWorkspaceTypeOrDefault("Lightdesk"));
                // A workspace type with no registered icon gives null.
                Assert.Null(gallery.GetIconForWorkspaceTypeOrDefault("Examination3D"));
            }
        }
    }
}
