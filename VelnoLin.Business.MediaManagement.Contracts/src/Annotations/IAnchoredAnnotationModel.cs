using VelnoLin.Business.MediaManagement.Contracts.Extensions;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// An annotation anchored to points of the media.
    /// </summary>
    public interface IAnchoredAnnotationModel : IAnnotationModel
    {
        /// <summary>The points (with orientation) the annotation is anchored to, in volume coordinates.</summary>
        ChangeActionList<MediaAnchor> MediaAnchors { get; }
    }
}
