/*
 * Mesh media that holds a lock through MediaDataBase and carries the mesh geometry as vertex and
 * triangle lists, along with its bounding box, acquisition info and mesh description. All of these
 * are assigned once in the constructor and exposed read-only.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Api.Planning.V5.Runtime.Media;


namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
	public class MeshMediaData:MediaDataBase
	{
		private readonly MeshAcquisitionInfo _acquisitionInfo;
		private readonly IList<Vertex> _vertices;
		private readonly IList<Point3D> _triangleIndices;
		private readonly Rect3D _extend;
		private readonly MeshMediaInfo _info;

		/// <summary>
		/// Triangle indices come before vertices here, the reverse of the field order. The base
		/// constructor throws ArgumentException for an empty meshGuid or a None lock level before
		/// any field is assigned.
		/// </summary>
		public MeshMediaData(IList<Point3D> triangleIndices, IList<Vertex> vertices, MeshAcquisitionInfo acquisitionInfo, MeshMediaInfo info, Rect3D extend, VelnoLin.Services.ReadWriteLockService.Contracts.LockLevel lockLevel, Guid meshGuid, Action unlock, ILogger logger) : base(lockLevel, meshGuid, unlock, logger)
		{
			this._triangleIndices = triangleIndices;
			_vertices = vertices;
			_acquisitionInfo = acquisitionInfo;
			_info = info;
			_extend = extend;
		}

		public MeshAcquisitionInfo AcquisitionInfo => _acquisitionInfo;

		public IList<Vertex> Vertices => _vertices;

		public IList<Point3D> TriangleIndices => _triangleIndices;

		public Rect3D Extend => _extend;

		public MeshMediaInfo Info => _info;
	}
}
