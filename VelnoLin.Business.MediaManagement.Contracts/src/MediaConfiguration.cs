using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Global media settings: how volumes are compressed when loaded from the media service
    /// (none unless configured).
    /// </summary>
    public class MediaConfiguration : IVersionableConfiguration
    {
        public CompressionMode CompressionMode { get; set; } = CompressionMode.None;

        public string TypeIdentifier => "MediaConfiguration";
    }
}
