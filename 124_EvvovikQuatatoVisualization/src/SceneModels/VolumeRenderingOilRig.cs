using System;
using System.Linq;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.CppCliLib;

// ReSharper disable ExplicitCallerInfoArgument

namespace Evvovik.Quatato.Visualization.SceneModels
{
	/// <summary>
	/// Various offline scene configuration data for projection rendering.
	/// </summary>
	public class ProjectionData
	{
		/// <summary>
		/// Fields are readonly and set once in the constructor, so a ProjectionData instance is a
		/// fixed snapshot handed to rendering.
		/// </summary>
		internal readonly SliceImage3DUShortCli VolumeData;
		/// <summary>
		/// Precalculated color LUT.
		/// </summary>
		public readonly double[] ProjectionTransferLut;
		internal readonly Action<QuatatoFilterData> FilterFunction;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="volumeData">The volume data that is projection rendered.</param>
		/// <param name="projectionTransferLut">Precalculated color LUT.</param>
		/// <param name="filterFunction">The image filter function.</param>
		public ProjectionData(SliceImage3DUShortCli volumeData, double[] projectionTransferLut, Action<QuatatoFilterData> filterFunction)
		{
			VolumeData = volumeData;
			ProjectionTransferLut = projectionTransferLut;
			FilterFunction = filterFunction;
		}
	}

	/// <summary>
	/// Offline scene configuration for parallel projection rendering. For apps.
	/// </summary>
	public class ParallelProjectionData : ProjectionData
	{
		/// <summary>
		/// Everything the parallel projection needs is captured here, so rendering does not read
		/// live scene state.
		/// </summary>
		internal readonly SceneExtent Extent;
		internal readonly OrientedPlane SlicePlane;
		internal readonly double Thickness;
		internal readonly ParallelProjection Projection;
		internal readonly OrientedRectangle RenderRectangle;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="volumeData">The volume data that is projection rendered.</param>
		/// <param name="extent">The scene's extent.</param>
		/// <param name="slicePlane">The base slice plane of the projection rendering (e. g. from a anatomical slice).</param>
		/// <param name="thickness">The virtual z-dimension of the volume.</param>
		/// <param name="projection">The currently used parallel projection calculator.</param>
		/// <param name="projectionTransferLut">Precalculated color LUT.</param>
		/// <param name="filterFunction">The image filter function.</param>
		public ParallelProjectionData(SliceImage3DUShortCli volumeData, SceneExtent extent, OrientedPlane slicePlane, double thickness, ParallelProjection projection, OrientedRectangle futureRenderRectangle, double[] projectionTransferLut, Action<QuatatoFilterData> filterFunction)
			: base(volumeData, projectionTransferLut, filterFunction)
		{
			Extent = extent;
			SlicePlane = slicePlane;
			Thickness = thickness;
			Projection = projection;
			// The render rectangle comes from the futureRenderRectangle argument, the area the
			// upcoming render targets.
			RenderRectangle = futureRenderRectangle;
		}
	}

	/// <summary>
	/// Bundles the inputs for rendering along a spline-defined curve.
	/// </summary>
	internal class SplineProjectionData : ProjectionData
	{
		internal readonly double Offset;
		internal readonly int VolMax;
		internal readonly bool AverageSlices;
		internal readonly SplineDefinedProjection<VelnoLin.Tools.Domain.Core.SplineDefinedRoi> Spline;
		/// <summary>
		/// The ROI modification count and instance number are kept with the spline, so a render can
		/// be matched to the ROI state it was built from.
		/// </summary>
		internal readonly int SplineRoiModificationCount;
		internal readonly int SplineRoiInstanceNo;
		internal readonly double Resolution;
		internal readonly double SamplingResolutionAlongRay;
		internal readonly Matrix3D WorldToModelTransform;
		internal readonly Matrix3D VolumeMatrix;

		internal SplineProjectionData(SliceImage3DUShortCli volumeData, int volMax, bool averageSlices, SplineDefinedProjection<VelnoLin.Tools.Domain.Core.SplineDefinedRoi> spline, int roiModificationCount, int roiInstanceNo, double[] projectionTransferLut, Action<QuatatoFilterData> filterFunction, double resolution, double samplingResolutionAlongRay, Matrix3D worldToModelTransform, Matrix3D volumeMatrix, double offset)
			: base(volumeData, projectionTransferLut, filterFunction)
		{
			VolMax = volMax;
			AverageSlices = averageSlices;
			Spline = spline;
			SplineRoiModificationCount = roiModificationCount;
			SplineRoiInstanceNo = roiInstanceNo;
			Resolution = resolution;
			SamplingResolutionAlongRay = samplingResolutionAlongRay;
			// Assignment order does not matter here; each argument maps to the field of the same
			// name.
			VolumeMatrix = volumeMatrix;
			WorldToModelTransform = worldToModelTransform;
			Offset = offset;
		}
	}
}
