using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The view state (focused media, focus point, display focus and zoom) a workspace hands over when the user switches the view.
    /// </summary>
    public sealed class ViewFocusState
    {
        /// <summary>
        /// Stores the arguments unchecked; mediaBaseModel and the strings may be null.
        /// </summary>
        public ViewFocusState(IMediaBaseModel mediaBaseModel, string logicalViewTypeName, string logicalWorkspaceTypeName,
                              Point3D focusPointPosition, SimpleRay3D displayFocus, double zoom)
        {
            MediaBaseModel = mediaBaseModel;
            LogicalViewTypeName = logicalViewTypeName;
            LogicalWorkspaceTypeName = logicalWorkspaceTypeName;
            FocusPointPosition = focusPointPosition;
            DisplayFocus = displayFocus;
            Zoom = zoom;
        }

        public IMediaBaseModel MediaBaseModel { get; }

        public string LogicalViewTypeName { get; }

        public string LogicalWorkspaceTypeName { get; }

        public Point3D FocusPointPosition { get; }

        public SimpleRay3D DisplayFocus { get; }

        public double Zoom { get; }

        /// <summary>
        /// Created per instance and has no setter, so every state gets its own MetaObject that
        /// cannot be swapped out.
        /// </summary>
        public MetaObject AdditionalMetaData { get; } = new MetaObject();

        /// <summary>
        /// The text leaves out the medium and the additional metadata.
        /// </summary>
        public override string ToString() =>
            $"ViewFocusState(view {LogicalViewTypeName}, workspace {LogicalWorkspaceTypeName}, focus {FocusPointPosition}, display focus {DisplayFocus}, zoom {Zoom})";
    }
}
