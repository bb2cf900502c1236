namespace VelnoLin.Business.Model.Contracts.Configuration
{
    /// <summary>
    /// A configuration object that the categorized configuration stores and loads; the type
    /// identifier names the entry it is kept under.
    /// </summary>
    public interface IVersionableConfiguration
    {
        string TypeIdentifier { get; }
    }

    /// <summary>
    /// A configuration of the program's own settings; it says whether a change to it is to be
    /// announced to the other stations.
    /// </summary>
    public interface IVersionableSidexisConfiguration : IVersionableConfiguration
    {
        bool IsRelevantForNotification { get; }
    }
}
