using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Exceptions;
using Xunit;

namespace Data.Tests
{
    public class ChunkServiceExtensionsTests
    {
        [Fact]
        public void TryLoad_returns_null_when_the_service_fails()
        {
            // Every member of the fake throws IOException, so this passes only if TryLoad turns
            // the failing load into null instead of letting the exception out.
            Assert.Null(new FailingChunkService().TryLoad("a/b.bin"));
        }

        [Fact]
        public void CopyDirectory_with_missing_source_throws_before_saving()
        {
            // A fresh GUID name (format "N", 32 hex digits with no dashes) under the temp path, so
            // the folder cannot exist.
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

            // Any call into the service would throw IOException, so getting
            // OwsMissingFolderException shows the source folder check runs before the first save.
            Assert.Throws<OwsMissingFolderException>(() => new FailingChunkService().CopyDirectory(missing, "target"));
        }

        /// <summary>
        /// Fails every call, so a test sees whether the extension reaches the service at all.
        /// </summary>
        private sealed class FailingChunkService : IChunkService
        {
            public string GetVirtualPath(DtoBase dto) => throw new IOException();
            public void Save(string virtualPath, Stream data) => throw new IOException();
            public Task SaveAsync(string virtualPath, Stream data, CancellationToken cancellationToken) => throw new IOException();
            public Stream Load(string virtualPath) => throw new IOException();
            public Task<Stream> LoadAsync(string virtualPath, CancellationToken cancellationToken) => throw new IOException();
            public Task<string> GetVirtualPathAsync(DtoBase body, CancellationToken cancellationToken) => throw new IOException();
            public bool Exists(string virtualPath) => throw new IOException();
            public Task<bool> ExistsAsync(string virtualPath, CancellationToken cancellationToken) => throw new IOException();
            public long GetSize(string virtualPath) => throw new IOException();
            public Task<long> GetSizeAsync(string virtualPath, CancellationToken cancellationToken) => throw new IOException();
            public void Delete(string virtualPath) => throw new IOException();
            public Task DeleteAsync(string virtualPath, CancellationToken cancellationToken) => throw new IOException();
            public ulong GetAvailableSpaceInPData() => throw new IOException();
            public Task<ulong> GetAvailableSpaceInPDataAsync(CancellationToken cancellationToken) => throw new IOException();
        }
    }
}
