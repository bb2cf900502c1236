using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Types;
using System;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// Placeholders take part in session backups, so their Guids follow the same UpdateGuid and
    /// ResetGuid rules as other persistence-aware objects.
    /// </summary>
    public interface IPlaceholderModel : ISessionPersistenceAware
    {
        /// <summary>
        /// Provides a Guid reference to the related viewset host model if and only if the placeholder was instantiated to gain such a viewset related placeholder representation.
        /// A placeholder and therefore a media frame could be used for different viewsets of the same instance and therefore this is to distinguish between that.
        /// </summary>
        Guid ViewsetHostModelGuid { get; }

        /// <summary>
        /// Z-Order of the contained Placeholder. Fundamental for sorting frames which overlap each other.
        /// Lower values are on top of higher ones. (two frames with same ZOrder aren't valid)
        /// </summary>
        int OrderPosition { get; set; }

        /// <summary>
        /// horizontal size of the placeholder (pixel everywhere pls)
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Allowed range and default for Width.
        /// </summary>
        RangeWithDefault<double> WidthRange { get; }

        /// <summary>
        /// vertical size of the placeholder
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Allowed range and default for Height.
        /// </summary>
        RangeWithDefault<double> HeightRange { get; }

        /// <summary>
        /// horizontal position within the space defined in LightDeskWorkspace
        /// </summary>
        double X { get; set; }

        /// <summary>
        /// Allowed range and default for X within the workspace.
        /// </summary>
        RangeWithDefault<double> XRange { get; }

        /// <summary>
        /// vertical position within the space defined in LightDeskWorkspace
        /// </summary>
        double Y { get; set; }

        /// <summary>
        /// Allowed range and default for Y within the workspace.
        /// </summary>
        RangeWithDefault<double> YRange { get; }
    }
}
