using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Data.ChunkManagement.WebApi
{
	/// <summary>
	/// Base class for handling web service access to an <see cref="IChunkRepository"/>.
	/// Derive from this class and add a [Route("somepath")] attribute to quickly set up a storage layer as a web service.
	/// Add an <see cref="IChunkRepository"/> and <see cref="IVirtualStorageLocationProvider"/> to your DI container to make them available through the web service.
	/// /// </summary>
	[Route("[controller]")]
	[ApiController]
	public partial class ChunkServiceController : ControllerBase
	{
		/// <summary>
		/// Both the repository and the location provider come from the DI container.
		/// </summary>
		readonly IChunkRepository _chunkRepository;
		readonly IVirtualStorageLocationProvider _virtualStorageLocationProvider;
		readonly ILogger _logger;

		
		/// <summary>
		/// Gets the Chunk  identified with the given virtual path.
		/// </summary>
		[HttpGet]
		[ProducesResponseType(500)]
		[ProducesResponseType(404)]
		[Route("Load")]
		[ProducesResponseType(typeof(FileStreamResult), StatusCodes.Status200OK)]
		public IActionResult Load([FromQuery] string virtualPath)
		{
			_logger.Debug("Load " + virtualPath);
			Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));
			// Forward slashes become backslashes before the check and the repository call, so
			// "a/b" and "a\b" address the same chunk.
			virtualPath = virtualPath.Replace("/", "\\");
			EnsureRelativeVirtualPath(virtualPath);

			// A missing chunk is answered with 404 before loading, so only failures on an existing
			// chunk become OwsReadException.
			if (!_chunkRepository.Exists(virtualPath))
				 return NotFound("The resource " + virtualPath + " does not exists");

			try
			{

				Stream stream = _chunkRepository.LoadChunk(virtualPath);
				// The stream is passed to the File result, which writes it to the response; it is
				// not disposed here.
				return this.File(stream, "application/octet-stream");
			}
			catch (Exception e)
			{
				throw new OwsReadException("Error loading chunk", e);
			}
		}

		[HttpPost]
		[ProducesResponseType(200)]
		[ProducesResponseType(500)]
		[Route("Save")]
		public async Task Save([FromQuery] string virtualPath, CancellationToken cancellationToken)
		{
			_logger.Debug("Save " + virtualPath);

			try
			{
				// No empty-path assertion here: a null path throws inside the try and is reported
				// as OwsWriteException.
				virtualPath = virtualPath.Replace("/", "\\");
				EnsureRelativeVirtualPath(virtualPath);
				// The raw request body is forwarded unbuffered, so the repository reads the upload
				// straight from the client.
				var stream = Request.Body;
				await _chunkRepository.SaveChunkAsync(virtualPath, stream, cancellationToken);
			}
			catch (Exception e)
			{
				throw new OwsWriteException("Error saving chunk", e);
			}
		}


		[HttpPost]
		[ProducesResponseType(200)]
		[ProducesResponseType(500)]
		[Route("Delete")]
		public void Delete([FromQuery] string virtualPath)
		{
			Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));
			virtualPath = virtualPath.Replace("/", "\\");
			EnsureRelativeVirtualPath(virtualPath);

			try
			{
				_chunkRepository.DeleteChunk(virtualPath);
			}
			catch (Exception e)
			{
				throw new OwsDeleteException("Error deleting chunk", e);
			}
		}

		/// <summary>
		/// Returns whether a chunk exists at the given virtual path.
		/// </summary>
		[HttpGet]
		[ProducesResponseType(200)]
		[ProducesResponseType(500)]
		[Route("Exists")]
		public bool Exists([FromQuery] string virtualPath)
		{
			Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));
			virtualPath = virtualPath.Replace("/", "\\");
			EnsureRelativeVirtualPath(virtualPath);

			try
			{
				return _chunkRepository.Exists(virtualPath);
			}
			catch (Exception e)
			{
				throw new OwsReadException("Error checking existence of virtual path", e);
			}
		}


		/// <summary>
		/// Gets the virtual path in which the given dto is or should be stored.
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		[HttpPost]
		[ProducesResponseType(200)]
		[ProducesResponseType(500)]
		[Route("VirtualPath")]
		public string GetVirtualPath([FromBody] DtoBase dto)
		{
			Assertion.NotNull(dto, nameof(dto));

			try
			{
				return _virtualStorageLocationProvider.GetMediaVirtualStorageLocation(dto);
			}
			catch (Exception e)
			{
				// Any provider failure is reported as not supported, whatever its cause.
				throw new OwsNotSupportedException("Error getting virtual path ", e);
			}
		}

		/// <summary>
		/// Returns the size in bytes used by the chunk .
		/// </summary>
		/// <param name="virtualPath"></param>
		/// <returns></returns>
		[HttpGet]
		[ProducesResponseType(500)]
		[ProducesResponseType(200)]
		[Route("Size")]
		public long GetSize([FromQuery] string virtualPath)
		{
			// Unlike the other path endpoints, slashes are not normalized and null is not
			// rejected; repository exceptions pass through unwrapped.
			EnsureRelativeVirtualPath(virtualPath);
			return _chunkRepository.GetSizeInBytes(virtualPath);
		}

		/// <summary>
		/// Returns how many bytes for future Chunks are available.
		/// </summary>
		/// <returns></returns>
		[HttpGet]
		[ProducesResponseType(500)]
		[ProducesResponseType(200)]
		[Route("AvailableSpaceInPData")]
		public ulong GetAvailableSpaceInPData()
		{
			return _chunkRepository.FreeSpaceForChunks();
		}

		private static void EnsureRelativeVirtualPath(string virtualPath)
		{
			if (virtualPath == null)
				return;

			// Both separators are split on, so a ".." between forward slashes is caught even where
			// the caller never normalized them, as in GetSize.
			string[] segments = virtualPath.Split('\\', '/');
			// Rejects any ".." segment, any volume separator such as "C:" and any UNC-style
			// prefix, so the path cannot leave the chunk storage. A null path passes unchecked.
			if (Array.IndexOf(segments, "..") >= 0
				|| virtualPath.IndexOf(Path.VolumeSeparatorChar) >= 0
				|| virtualPath.StartsWith("\\\\") || virtualPath.StartsWith("//"))
				throw new ArgumentException("The virtual path must stay within the chunk storage.", nameof(virtualPath));
		}
	}
}
