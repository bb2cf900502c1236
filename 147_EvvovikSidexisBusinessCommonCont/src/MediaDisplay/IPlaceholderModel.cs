/*
 * Declares a placeholder that is session-persistence aware and identifiable, with an order
 * position and a rectangle given by X, Y, Width and Height, each paired with a RangeWithDefault of
 * double.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay
{ 
    public interface IPlaceholderModel : ISessionPersistenceAware, VelnoLin.Tools.IIdentifyable
    {
        /// <summary>
        /// Read-only Guid of the viewset host model.
        /// </summary>
        System.Guid ViewsetHostModelGuid { get; }
        int OrderPosition { get; set; }
        double Width { get; set; }
        RangeWithDefault<double> WidthRange { get; }
        double Height { get; set; }
        RangeWithDefault<double> HeightRange { get; }
        double X { get; set; }
        RangeWithDefault<double> XRange { get; }
        double Y { get; set; }
        RangeWithDefault<double> YRange { get; }
    }
}
