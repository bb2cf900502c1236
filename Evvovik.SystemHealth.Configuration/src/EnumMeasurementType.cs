namespace Evvovik.SystemHealth.Configuration {

    /// <summary>
    /// Kind of a system health measurement; also the key under which its configuration is looked up.
    /// </summary>
    public enum EnumMeasurementType {
        Network,
        NetworkAndDiskSpeedTest,
        DiskRead,
        DiskWrite,
        DiskReadSpeedTest,
        FileSystemReadRequest,
        LARGE_COMMITS,
        SMALL_COMMITS,
        EXACT_SEARCH_READ
    }
}
