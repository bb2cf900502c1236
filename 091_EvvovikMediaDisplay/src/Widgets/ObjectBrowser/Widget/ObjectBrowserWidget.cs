/*
 * Sets the object browser widget's reset and context rules: a reset clears the context, and a
 * context is accepted only when it is non-null and an instance of a type in
 * AcceptableContextTypes.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    public partial class ObjectBrowserWidget : WidgetModelBase<IMediaWorkspaceModel>
    {
        #region Overrides of ModelBase

        public override void Reset()
        {
            Context = null;
        }

        public override bool IsReadyForContext(IMediaWorkspaceModel context)
        {
            // If AcceptableContextTypes is empty, Any returns false, so no context is ready.
            if (context != null && AcceptableContextTypes.Any(type => type.IsInstanceOfType(context)))
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
