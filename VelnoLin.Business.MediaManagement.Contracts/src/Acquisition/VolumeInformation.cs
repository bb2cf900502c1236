using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>Reference points of a volume in volume coordinates (mm).</summary>
    public interface ISpatialInformation
    {
        /// <summary>
        /// Each point may be null when it was not recorded.
        /// </summary>
        Vector3D? RotationCenter { get; }

        Vector3D? IncisalPoint { get; }

        Vector3D? Origin { get; }
    }

    public class SpatialInformation : ISpatialInformation
    {
        public Vector3D? RotationCenter { get; set; }

        public Vector3D? IncisalPoint { get; set; }

        public Vector3D? Origin { get; set; }
    }

    /// <summary>Simple material data of a volume: the gray value offset of the structures.</summary>
    public interface ISimpleMaterialInformation
    {
        double StructureOffset { get; }
    }

    public class SimpleMaterialInformation : ISimpleMaterialInformation
    {
        /// <summary>
        /// This value is not nullable, unlike AcquisitionInfoS42.StructureOffset, and reads 0 when
        /// never set.
        /// </summary>
        public double StructureOffset { get; set; }
    }

    public class MaterialInformation : IMaterialInformation
    {
        public MaterialInformation(string developerReadableName, double attenuationAt50KeV, double mean, double? sigma)
        {
            DeveloperReadableName = developerReadableName;
            AttenuationAt50KeV = attenuationAt50KeV;
            Mean = mean;
            // A missing sigma becomes 0.0, so afterwards it cannot be told apart from a recorded
            // sigma of 0.
            Sigma = sigma ?? 0.0;
        }

        public string DeveloperReadableName { get; }

        public double AttenuationAt50KeV { get; }

        public double Mean { get; }

        public double Sigma { get; }
    }

    /// <summary>The acquisition data that only volumes have.</summary>
    public class VolumeSpecificAcquisitionInfo
    {
        public VolumeSpecificAcquisitionInfo(ISpatialInformation spatialInformation, ISimpleMaterialInformation simpleMaterialInformation,
            IList<IMaterialInformation> materialInformation, Pose3D? headPose, IDictionary<string, PanoramaRegion> panoramaRegions)
        {
            SpatialInformation = spatialInformation;
            SimpleMaterialInformation = simpleMaterialInformation;
            // MaterialInformation is never null. The other arguments are kept as given and may be
            // null.
            MaterialInformation = materialInformation ?? new List<IMaterialInformation>();
            HeadPose = headPose;
            PanoramaRegions = panoramaRegions;
        }

        public ISpatialInformation SpatialInformation { get; }

        public ISimpleMaterialInformation SimpleMaterialInformation { get; }

        public IList<IMaterialInformation> MaterialInformation { get; }

        public Pose3D? HeadPose { get; }

        public IDictionary<string, PanoramaRegion> PanoramaRegions { get; }
    }

    /// <summary>The exposure meter reading of an acquisition and its target range.</summary>
    public class ExposureMeterInfo
    {
        /// <summary>
        /// The boundaries are not checked against each other. With a lower boundary of 5 and an
        /// upper of 2, IsInRange is always false, and a NaN value is never in range.
        /// </summary>
        public ExposureMeterInfo(double lowerBoundary, double upperBoundary, double optimalValue, double value)
        {
            LowerBoundary = lowerBoundary;
            UpperBoundary = upperBoundary;
            OptimalValue = optimalValue;
            Value = value;
        }

        public double LowerBoundary { get; }

        public double UpperBoundary { get; }

        public double OptimalValue { get; }

        public double Value { get; }

        /// <summary>True if the value lies within [LowerBoundary, UpperBoundary].</summary>
        public bool IsInRange => Value >= LowerBoundary && Value <= UpperBoundary;
    }
}
