// Namespaces this program imports (using directives) from which it uses no type, and which no assembly of the program
// declares. Each holds an empty internal class so that the namespace exists and the imports compile.

namespace VelnoLin.Business.Model.Contracts.Enumeration
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Business.Provisioning.Messaging
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Data.Serialization.Protobuf.Extensions
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.ModelInterface.Contract
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Services.MaintenanceService.ServiceModel.Domain.Version
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Tools.Extensions.Reactive
{
    internal static class NamespaceDoc
    {
    }
}

namespace Evvovik.Sidexis.Business.Common.DataContracts.Notification
{
    internal static class NamespaceDoc
    {
    }
}

namespace Evvovik.Sidexis.Presentation.Common.Registration
{
    internal static class NamespaceDoc
    {
    }
}
