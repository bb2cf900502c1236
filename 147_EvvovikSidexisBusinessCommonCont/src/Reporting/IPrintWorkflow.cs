namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Defines a multi-step operation that leads a user to print an object.
    /// </summary>
    public interface IPrintWorkflow
    {
        /// <summary>
        /// Starts a multi-step workflow; printObject is not typed.
        /// </summary>
        void Start(object printObject);
    }
}
