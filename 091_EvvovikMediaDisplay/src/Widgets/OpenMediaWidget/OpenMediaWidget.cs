/*
 * A widget whose context is a media workspace. Reset clears that context, and a context is
 * accepted only when it is non-null and an instance of one of AcceptableContextTypes.
 */
#region Using Directives

using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets;

#endregion

namespace Evvovik.MediaDisplay.Widgets.OpenMediaWidget
{
    public partial class OpenMediaWidget : WidgetModelBase<IMediaWorkspaceModel>
    {
        #region Interface IReusableWidget

        public override void Reset()
        {
            Context = null;
        }

        public override bool IsReadyForContext(IMediaWorkspaceModel context)
        {
            return context != null && AcceptableContextTypes.Any(type => type.IsInstanceOfType(context));
        }

        #endregion
    }
}
