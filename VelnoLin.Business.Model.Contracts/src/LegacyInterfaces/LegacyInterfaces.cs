namespace VelnoLin.Business.Model.Contracts.LegacyInterfaces
{
    /// <summary>
    /// The interfaces to other vendors' programs that a site may switch on.
    /// </summary>
    public enum LegacyInterfaces
    {
        /// <summary>
        /// The planning suite's extensions (planning API V5).
        /// </summary>
        Norvalin
    }
}
