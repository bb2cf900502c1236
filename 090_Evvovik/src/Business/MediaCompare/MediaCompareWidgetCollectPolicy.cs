/*
 * Reuses the media workspace widget collect policy for the compare model and overrides only the
 * toolbar registration category it reports, so that compare widgets are grouped under the
 * MediaCompare category.
 */
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Managers.WidgetPacks;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Business.MediaCompare
{
    public class MediaCompareWidgetCollectPolicy : MediaWorkspaceWidgetCollectPolicy<MediaCompareModel>
    {
        protected override object GetToolbarRegistrationCategory()
        {
            return ToolbarRegistrationCategory.MediaCompare;
        }
    }
}
