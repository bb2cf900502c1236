using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;

namespace VelnoLin.Business.MediaManagement.TransferFunction
{
    /// <summary>
    /// Builds transfer functions of the region layout (two control points per
    /// <see cref="RegionsEnum"/> region, lower then upper, values normalised to 0..1).
    /// </summary>
    public static class TransferFunctionFactory
    {
        /// <summary>Title of a transfer function made from a volume's material parameters.</summary>
        public const string MaterialParameterTitle = "Material Parameters";

        // Color (alpha = opacity) of each region of a material based function, Air .. Placeholder.
        private static readonly Color[] RegionColors =
        {
            Color.FromArgb(0, 0, 0, 0),
            Color.FromArgb(19, 205, 142, 111),
            Color.FromArgb(87, 172, 143, 104),
            Color.FromArgb(118, 130, 127, 127),
            Color.FromArgb(134, 240, 240, 240),
            Color.FromArgb(174, 247, 247, 247),
            Color.FromArgb(0, 0, 0, 0)
        };

        private static readonly RegionsEnum[] MaterialRegions =
        {
            RegionsEnum.Tissue, RegionsEnum.Dentin, RegionsEnum.Bone, RegionsEnum.Enamel, RegionsEnum.Metal
        };

        /// <summary>
        /// Creates the transfer function given by the volume's material parameters: each material
        /// (mean and sigma of its gray values) becomes the plateau [mean - sigma, mean + sigma] of
        /// one region. A material whose name names a region goes to that region; the others fill
        /// the remaining regions in ascending order of their mean. Air spans from 0 to the first
        /// region, the placeholder is the empty region at 1.
        /// </summary>
        public static TransferFunctionModel CreateTransferFunctionForMaterialParams(IVolumeModel volume)
        {
            if (volume == null)
                throw new ArgumentNullException(nameof(volume));
            IList<IMaterialInformation> materials = volume.MaterialInformation;
            if (materials == null || materials.Count == 0)
                throw new ArgumentException("The volume has no material parameters.", nameof(volume));

            int dataBits = volume.DataBitsPerVoxel > 0 ? volume.DataBitsPerVoxel : 8 * Math.Max(1, volume.BytesPerVoxel);
            double maxValue = Math.Pow(2, dataBits) - 1;

            var assigned = new Dictionary<RegionsEnum, IMaterialInformation>();
            var unnamed = new List<IMaterialInformation>();
            foreach (IMaterialInformation material in materials.Where(m => m != null).OrderBy(m => m.Mean))
            {
                RegionsEnum? named = MaterialRegions.Cast<RegionsEnum?>().FirstOrDefault(region =>
                    material.DeveloperReadableName != null &&
                    material.DeveloperReadableName.IndexOf(region.ToString(), StringComparison.OrdinalIgnoreCase) >= 0 &&
                    !assigned.ContainsKey(region.Value));
                if (named.HasValue)
                    assigned[named.Value] = material;
                else
                    unnamed.Add(material);
            }

            foreach (RegionsEnum region in MaterialRegions)
            {
                if (unnamed.Count == 0)
                    break;
                if (assigned.ContainsKey(region))
                    continue;
                assigned[region] = unnamed[0];
                unnamed.RemoveAt(0);
            }

            var controlPoints = new List<IControlPointModel>();
            double previousUpper = 0;
            double firstLower = assigned.Count > 0
                ? Normalise(assigned.Values.Min(m => m.Mean - m.Sigma), maxValue)
                : 1;

            // Air: from 0 up to where the first material starts.
            controlPoints.Add(new ControlPointModel(0, RegionColors[(int)RegionsEnum.Air], 0));
            controlPoints.Add(new ControlPointModel(firstLower, RegionColors[(int)RegionsEnum.Air], 0));
            previousUpper = firstLower;

            foreach (RegionsEnum region in MaterialRegions)
            {
                double lower;
                double upper;
                if (assigned.TryGetValue(region, out IMaterialInformation material))
                {
                    lower = Math.Max(previousUpper, Normalise(material.Mean - material.Sigma, maxValue));
                    upper = Math.Max(lower, Normalise(material.Mean + material.Sigma, maxValue));
                }
                else
                {
                    // A region without material collapses to a point at the end of the previous one.
                    lower = previousUpper;
                    upper = previousUpper;
                }

                controlPoints.Add(new ControlPointModel(lower, RegionColors[(int)region], 0));
                controlPoints.Add(new ControlPointModel(upper, RegionColors[(int)region], 0));
                previousUpper = upper;
            }

            controlPoints.Add(new ControlPointModel(1, RegionColors[(int)RegionsEnum.Placeholder], 0));
            controlPoints.Add(new ControlPointModel(1, RegionColors[(int)RegionsEnum.Placeholder], 0));

            return new TransferFunctionModel(MaterialParameterTitle, controlPoints);
        }

        /// <summary>
        /// The bounds of the regions of a transfer function (one region per pair of control
        /// points): count + 1 values from 0 to 1. The first region starts at its lower point, an
        /// inner region starts half its plateau width below its lower point (its plateau is the
        /// middle half of the region), the last region starts at its lower point and ends at 1.
        /// </summary>
        public static double[] CalcRegionBoundsForTF(ITransferFunctionModel transferFunction)
        {
            if (transferFunction == null)
                throw new ArgumentNullException(nameof(transferFunction));
            IReadOnlyList<IControlPointModel> points = transferFunction.ControlPoints;
            int regionCount = points.Count / 2;
            var bounds = new double[regionCount + 1];
            if (regionCount == 0)
            {
                return bounds;
            }

            for (int region = 0; region < regionCount; region++)
            {
                double lower = points[2 * region].Value;
                double upper = points[2 * region + 1].Value;
                if (region == 0 || region == regionCount - 1)
                    bounds[region] = lower;
                else
                    bounds[region] = lower - 0.5 * (upper - lower);
            }

            bounds[0] = 0;
            bounds[regionCount] = 1;
            return bounds;
        }

        private static double Normalise(double value, double maxValue)
        {
            if (maxValue <= 0)
                return 0;
            return Math.Max(0, Math.Min(1, value / maxValue));
        }
    }
}
