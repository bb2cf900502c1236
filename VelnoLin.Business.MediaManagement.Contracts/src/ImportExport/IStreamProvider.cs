using System.IO;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// Gives the stream of one file that is to be imported.
    /// </summary>
    public interface IStreamProvider
    {
        string Filepath { get; }

        string Filename { get; }

        string Extension { get; }

        Stream ProvideStream();
    }
}
