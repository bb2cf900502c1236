/*
 * Builds error descriptors that pair the component code given at construction with one of three
 * specific error codes. Each property access returns a new descriptor, not a cached one.
 */
using VelnoLin.Services.Core;

namespace Evvovik.Business.Provisioning
{
    public class ErrorDescriptorHelper
    {
        /// <summary>
        /// The first value of every descriptor this instance creates.
        /// </summary>
        private readonly int _componentCode;

        public ErrorDescriptorHelper(int componentCode)
        {
            _componentCode = componentCode;
        }

        public ErrorDescriptor UpdateServerModelFailed => new ErrorDescriptor(_componentCode, (int)SpecificErrorCode.UpdateServerModelFailed);
        public ErrorDescriptor UnsupportedDatabaseSystem => new ErrorDescriptor(_componentCode, (int)SpecificErrorCode.UnsupportedDatabaseSystem);
        public ErrorDescriptor RetrievingServerProvisioningRecordFailed => new ErrorDescriptor(_componentCode, (int)SpecificErrorCode.RetrievingServerProvisioningRecordFailed);
    }
}
