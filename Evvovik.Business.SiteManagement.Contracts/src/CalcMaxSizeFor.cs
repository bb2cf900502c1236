namespace Evvovik.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The name part whose maximum length <see cref="UserConfigurationItem"/> calculates.
    /// </summary>
    internal enum CalcMaxSizeFor
    {
        FirstName = 0,
        LastName = 1,
        Degree = 2,
    }
}
