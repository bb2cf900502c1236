namespace Evvovik.Sidexis.Business.Common.Configuration
{
    /// <summary>
    /// Defines the acquisition types for the ceph extension.
    /// </summary>
    public enum CephProjectionType
    {
        /// <summary>
        /// A posterior-anterior acquisition from a lateral projection (standard lateral).
        /// </summary>
        PA = 0,

        /// <summary>
        /// An anterior-posterior acquisition from a lateral projection (reverse lateral).
        /// </summary>
        AP = 1,
    }
}
