using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.MediaDisplay.Contracts.Widgets
{
    /// <summary>
    /// A command widget, bound to a media workspace, that switches the type of the media frame
    /// view.
    /// </summary>
    public interface IChangeMediaFrameTypeWidgetModel :
        ICommandWidgetModel<IMediaWorkspaceModel>
    {
        /// <summary>
        /// The current media frame type.
        /// </summary>
        MFType CurrentMediaFrameChangeType { get; }

        /// <summary>
        /// Whether the alternative buttons for changing a viewset should be displayed.
        /// ("Show changing viewset buttons" is displayed instead "Change media view" when set to true)
        /// </summary>
        bool ShowSelectableFrameTypes { get; set; }

        /// <summary>
        /// Callers should check this before calling ChangeMediaView with the same type.
        /// </summary>
        bool CanChangeView(MFType mediaFrameChangeType);

        /// <summary>
        /// Switches the view to the given frame type.
        /// </summary>
        void ChangeMediaView(MFType mediaFrameChangeType);
    }
}
