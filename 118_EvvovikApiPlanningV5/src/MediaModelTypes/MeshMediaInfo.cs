/*
 * Mesh description built only inside this assembly. On top of the MediaInfo fields it records an
 * optional parent media GUID, the scan region, whether normals are flipped, an orientation matrix
 * and a uniform scaling factor, each stored as given and exposed read-only.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
	public sealed class MeshMediaInfo:MediaInfo
	{
		private readonly Guid? _parentGuid;
		private readonly ScanRegion _meshRegion;
		private readonly bool _normalsFlipped;
		private readonly Matrix3D _meshOrientationAdjustment;
		private readonly double _uniformMeshScalingFactor;

		internal MeshMediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid, Guid? parentGuid, ScanRegion region, bool normalsFlipped, Matrix3D meshOrientationAdjustment, double uniformMeshScalingFactor) : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
		{
			this._parentGuid = parentGuid;
			_meshRegion = region;
			this._normalsFlipped = normalsFlipped;
			this._meshOrientationAdjustment = meshOrientationAdjustment;
			this._uniformMeshScalingFactor = uniformMeshScalingFactor;
		}

		/// <summary>
		/// Null when the mesh was created without a parent media.
		/// </summary>
		public Guid? ParentMedia => _parentGuid;

		public ScanRegion Region => _meshRegion;

		public bool NormalsFlipped => _normalsFlipped;

		/// <summary>
		/// Matrix3D is a struct, so each read hands out a copy and the stored matrix cannot be
		/// changed through it.
		/// </summary>
		public Matrix3D MeshOrientationAdjustment => _meshOrientationAdjustment;

		public double UniformMeshScalingFactor => _uniformMeshScalingFactor;
	}
}
