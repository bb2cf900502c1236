/*
 * Pairs one absolute source file path with the virtual path it is saved under when a directory is
 * copied.
 */
namespace VelnoLin.Data.ChunkManagement.Contracts
{
    internal class FileCopyParameters
    {
        internal FileCopyParameters(string sourceFile, string destinationFile)
        {
            SourceFile = sourceFile;
            DestinationFile = destinationFile;
        }

        public string DestinationFile { get; }

        public string SourceFile { get; }
    }
}
