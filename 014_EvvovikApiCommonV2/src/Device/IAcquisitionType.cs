namespace Evvovik.Api.Common.V2.Device
{
    /// <summary>
    /// Represents a acquisition type of a prescribed order.
    /// </summary>
    public interface IAcquisitionType
    {
        /// <summary>
        /// Primary acquisition type.
        /// </summary>
        PrimaryAcquisitionType PrimaryAcquisitionType { get; }

        /// <summary>
        /// Secondary acquisition type.
        /// </summary>
        SecondaryAcquisitionType SecondaryAcquisitionType { get; }
    }
    
    /// <summary>
    /// Represents a primary acquisition type of an order of interest.
    /// </summary>
    public enum PrimaryAcquisitionType
    {
        /// <summary>
        /// An empty acquisition type
        /// is the type
        /// of all ""-MediaDescriptors
        /// as well as a preset for new orders.
        /// </summary>
        Empty = 0,
        /// <summary>
        /// The anything acquisition type
        /// is the type
        /// of all matching "*"-MediaDescriptors.
        /// </summary>
        Anything = 1,
        /// <summary>
        /// All "Image2D.Extraoral.XRay.*".
        /// </summary>
        XRay = 2,
        /// <summary>
        /// All other "Image2D.XRay.*".
        /// </summary>
        Other = 3
    }

    /// <summary>
    /// Represents a secondary acquisition type of an order of interest.
    /// </summary>
    public enum SecondaryAcquisitionType
    {
        ///<summary>
        /// An empty acquisition type
        /// is the type
        /// of all ""-MediaDescriptors
        /// as well as a preset for new orders.
        /// </summary>
        Empty = 0,

        /// <summary>
        /// The anything acquisition type
        /// is the type
        /// of all matching "*"-MediaDescriptors.
        /// </summary>
        Anything = 1,

        /// <summary>
        /// X-Ray acquisition type: extra-oral panoramic acquisition
        /// MediaDescriptors "Image2D.XRay.Extraoral.Panoramics.*"
        /// </summary>
        ExtraoralPanorama = 2,

        /// <summary>
        /// X-Ray acquisition type: extra-oral lateral (ceph) acquisition
        /// MediaDescriptors "Image2D.XRay.Extraoral.Synoptic.Lateral.*"
        /// </summary>
        ExtraoralCeph = 3,

        /// <summary>
        /// X-Ray acquisition type: extra-oral lateral (sagital) acquisition
        /// MediaDescriptors "Image2D.XRay.Extraoral.Synoptic.Lateral.*"
        /// </summary>
        ExtraoralSagital = 4,

        /// <summary>
        /// X-Ray acquisition type: intra-oral images of any teeth
        /// MediaDescriptors "Image2D.XRay.Intraoral.*"
        /// </summary>
        Intraoral = 5,

        /// <summary>
        /// X-Ray acquisition type: Volumes via CT Scan
        /// MediaDescriptors "Volume.*"
        /// </summary>
        Volume = 6,

        /// <summary>
        /// All other "XRay.*".
        /// </summary>
        Other = 7
    }
}
