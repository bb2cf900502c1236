
namespace Evvovik.MediaManagement.Automation.Contracts
{
    /// <summary>
    /// Data transfer object for the commands which will be handled by the MediaManagement Module
    /// </summary>
    internal class MediaManagementCommandDto
    {
        /// <summary>
        /// Specifies the command which should be sent
        /// </summary>
        public MediaManagementCommandId Command { get; set; }
    }

    /// <summary>
    /// Data transfer object for the commands which will be handled by the MediaManagement Module, 
    /// but takes an additional parameter
    /// </summary>
    /// <typeparam name="T">Type of the parameter</typeparam>
    internal class MediaManagementCommandDto<T> : MediaManagementCommandDto
    {
        /// <summary>
        /// Specifies the parameter for the command
        /// </summary>
        public T Parameter { get; set; }
    }
}
