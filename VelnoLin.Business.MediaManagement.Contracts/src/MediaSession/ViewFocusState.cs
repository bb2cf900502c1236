using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The view state (focused media, focus point, display focus and zoom) a workspace hands over when the user switches the view.
    /// </summary>
    public sealed class ViewFocusState
    {
        public IMediaBaseModel MediaBaseModel { get; }

        public string LogicalViewTypeName { get; }

        public string LogicalWorkspaceTypeName { get; }

        public Point3D FocusPointPosition { get; }

        public double Zoom { get; }

        public MetaObject AdditionalMetaData { get; } = new MetaObject();
    }
}
