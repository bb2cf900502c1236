namespace VelnoLin.Services.ReadWriteLockService
{
    /// <summary>
    /// Defines how lock logic instances determine their lock role.
    /// </summary>
    public enum LockPartnerType
    {
        /// <summary>
        /// The logic object is used by a client.
        /// </summary>
        Client,

        /// <summary>
        /// The logic object is used by a server.
        /// </summary>
        Server
    }
}
