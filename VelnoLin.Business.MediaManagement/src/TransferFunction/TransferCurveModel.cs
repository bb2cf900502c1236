using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;

namespace VelnoLin.Business.MediaManagement.TransferFunction
{
    /// <summary>
    /// A transfer function built from regions: each region (see <see cref="RegionsEnum"/>) holds a
    /// lower and an upper control point. The control points are the regions' points in region
    /// order, lower before upper; regions that were never set are left out.
    /// </summary>
    public class TransferCurveModel : ITransferFunctionModel
    {
        private readonly SortedDictionary<RegionsEnum, RegionData> _regions = new SortedDictionary<RegionsEnum, RegionData>();

        public TransferCurveModel(bool isImmutable, string title, Guid id)
        {
            IsImmutable = isImmutable;
            Title = title;
            Id = id;
        }

        public Guid Id { get; set; }

        public string Title { get; }

        /// <summary>True for presets that may not be changed (system presets and their copies).</summary>
        public bool IsImmutable { get; }

        /// <summary>The regions that were set, in region order.</summary>
        public IEnumerable<RegionsEnum> RegionKeys => _regions.Keys;

        /// <summary>All control points, two per region: lower, then upper.</summary>
        public IEnumerable<IControlPointModel> Regions =>
            _regions.Values.SelectMany(region => new IControlPointModel[] { region.LowerControlPoint, region.UpperControlPoint });

        public IReadOnlyList<IControlPointModel> ControlPoints => Regions.ToList();

        /// <summary>Sets (or replaces) the data of a region.</summary>
        public void SetRegionData(RegionsEnum region, RegionData regionData)
        {
            if (regionData == null)
                throw new ArgumentNullException(nameof(regionData));
            if (regionData.LowerControlPoint == null || regionData.UpperControlPoint == null)
                throw new ArgumentException("A region needs a lower and an upper control point.", nameof(regionData));
            _regions[region] = regionData;
        }

        /// <summary>The data of a region, or null if the region was not set.</summary>
        public RegionData GetRegionData(RegionsEnum region)
        {
            return _regions.TryGetValue(region, out var regionData) ? regionData : null;
        }

        public override string ToString() => $"{Title} ({_regions.Count} regions, {Id})";
    }
}
