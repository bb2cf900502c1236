using System;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Data.ChunkManagement.WebApi
{
	public partial class ChunkServiceController
	{
		/// <summary>
		/// Takes the repository and the location provider from the DI container.
		/// </summary>
		public ChunkServiceController(IChunkRepository chunkRepository, IVirtualStorageLocationProvider virtualStorageLocationProvider, ILoggerService loggerService)
		{
			// Checked on its own because the service is not kept; only its logger is, named after
			// the runtime type.
			if (loggerService == null)
				throw new ArgumentNullException(nameof(loggerService));

			_chunkRepository = chunkRepository ?? throw new ArgumentNullException(nameof(chunkRepository));
			_virtualStorageLocationProvider = virtualStorageLocationProvider ?? throw new ArgumentNullException(nameof(virtualStorageLocationProvider));
			_logger = loggerService.GetLogger(GetType());
		}
	}
}
