/*
 * Collects widgets for the 3D imaging workspace through the shared media workspace policy, limited
 * to the single Imaging3D toolbar registration category; the event aggregator, widget catalog and
 * media session manager are passed straight to the base.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Business.Imaging3D
{
    public class Imaging3DWidgetCollectPolicy : MediaWorkspaceWidgetCollectPolicy<Imaging3DWorkspace>
    {
        public Imaging3DWidgetCollectPolicy(IOwsEventAggregator eventAggregator, IWidgetCatalog widgetCatalog, IMediaSessionManager mediaSessionManager)
            : base(new List<IRegistrationCategory> { ToolbarRegistrationCategory.Imaging3D }, eventAggregator, widgetCatalog, mediaSessionManager)
        {
        }
    }
}
