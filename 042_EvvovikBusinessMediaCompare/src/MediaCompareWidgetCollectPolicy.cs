/*
 * Specializes the workspace widget collection policy for MediaCompareModel by limiting it to the
 * MediaCompare toolbar registration category. All collection behaviour comes from the base class.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.Business.MediaCompare
{
    public class MediaCompareWidgetCollectPolicy : MediaWorkspaceWidgetCollectPolicy<MediaCompareModel>
    {
        /// <summary>
        /// A new category list is built for each instance and holds exactly one entry; the other
        /// three dependencies are passed to the base class unchanged.
        /// </summary>
        public MediaCompareWidgetCollectPolicy( IOwsEventAggregator eventAggregator, IWidgetCatalog widgetCatalog, IMediaSessionManager mediaSessionManager )
            : base(new List<IRegistrationCategory>()
            { 
                ToolbarRegistrationCategory.MediaCompare, 
            }, eventAggregator, widgetCatalog, mediaSessionManager )
        {
        }
    }
}
