namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// This class has no purpose other than to indicate that a
    /// generic type should be regarded as empty and nonexistant.
    /// </summary>
    public class Void
    {
    }
}
