namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>What a provisioning job did.</summary>
    public enum JobType
    {
        Installation,
        Provision,
        SetupSidexis,
        Xg,
        Xg3
    }

    /// <summary>The kind of machine a provisioning job ran on.</summary>
    public enum TargetType
    {
        Server,
        Station,
        MediaStation
    }

    /// <summary>The state of a provisioning job.</summary>
    public enum JobStatus
    {
        InProgress,
        Succeeded,
        Corrupted
    }

    /// <summary>The state of the migration of a database from the earlier product.</summary>
    public enum MigrationStatus
    {
        NotRequired,
        Invoke,
        InProgress,
        MigrationRunning,
        MigrationFailed,
        MigrationSuccess,
        Successful
    }
}
