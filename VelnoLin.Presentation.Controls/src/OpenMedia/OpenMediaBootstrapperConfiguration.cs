using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>
    /// Registers the application's one UI resource registrar and the open-media registrar that stores
    /// the workspace types' category infos and description sets in it; both are shared by all their users,
    /// so what the modules register is what the open-media control and the navigation show; and the factory of the
    /// open-media model of an adapter.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.PresentationAndRendering)]
    public class OpenMediaBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IUiResourceRegistrar, UiResourceRegistrar>();
            container.RegisterSingletonInstance<IOpenMediaRegistrar, OpenMediaRegistrar>();

            // The open-media model of an adapter (the media management model hands itself in).
            container.RegisterSingletonInstance<Func<IOpenMediaModelAdapter, OpenMediaModel>>(adapter =>
                new OpenMediaModel(adapter, container.Resolve<IMediaWorkspaceManager>(), container.Resolve<IOpenMediaRegistrar>()));
        }
    }
}
