/*
 * Holds XG migration paths, service URLs and a preview-generator start flag; the setters are
 * internal, so only code in this assembly can fill it.
 */
namespace Evvovik.Business.Provisioning.Models
{
    /// <summary>
    /// Provides a model for Sidexis 4 server only provisioning.
    /// </summary>
    public class S4MigrationServerOnlyModel
    {
        #region Public properties

        public string XGPDataPath { get; internal set; }
        public string XGBackupFilePath { get; internal set; }
        public string DatabaseLocationUrl { get; internal set; }
        public string DataServicesRootUrl { get; internal set; }
        public bool ShouldStartPreviewGenerator { get; internal set; }

        #endregion
    }
}
