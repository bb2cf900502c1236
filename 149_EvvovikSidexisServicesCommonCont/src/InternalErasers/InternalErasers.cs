using System.ServiceModel;

namespace Evvovik.Sidexis.Services.Common.Contracts.InternalErasers
{
    /// <summary>
    /// The server's eraser of old media, served to the clients under its own name.
    /// </summary>
    [ServiceContract]
    public interface IMediaEraser : IEraser
    {
    }

    /// <summary>
    /// The server's eraser of patients without media, served to the clients under its own name.
    /// </summary>
    [ServiceContract]
    public interface IPatientEraser : IEraser
    {
    }
}
