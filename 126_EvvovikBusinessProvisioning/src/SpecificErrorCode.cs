namespace Evvovik.Business.Provisioning
{
    /// <summary>
    /// The error codes of the provisioning models' error descriptors (<see cref="ErrorDescriptorHelper"/>).
    /// </summary>
    public enum SpecificErrorCode
    {
        UpdateServerModelFailed = 1,
        UnsupportedDatabaseSystem = 2,
        RetrievingServerProvisioningRecordFailed = 3
    }
}
