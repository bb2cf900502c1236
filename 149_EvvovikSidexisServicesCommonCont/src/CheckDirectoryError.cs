/*
 * Describes one problem found while checking a directory; Type stays None unless something sets
 * it.
 */
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.Services.Common.Contracts
{
    [DataContract]
    public class CheckDirectoryError
    {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public CheckDirectoryErrorType Type { get; set; } = CheckDirectoryErrorType.None;
    }
}
