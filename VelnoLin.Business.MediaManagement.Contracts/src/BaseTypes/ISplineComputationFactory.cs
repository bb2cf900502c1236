
namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// Creates spline computations for a panorama curve.
    /// </summary>
    public interface ISplineComputationFactory
    {
        ISplineComputation Create(PanoramaRegion panoramaRegion, double samplingDistance);
    }
}
