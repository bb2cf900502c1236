using VelnoLin.Services.Notifications.Contract.EventBridge;

namespace Evvovik.Sidexis.Business.Common.License
{
    /// <summary>
    /// Brings the server's news that this station's licence was updated into the application as
    /// <see cref="Evvovik.Sidexis.Business.Common.Contracts.License.LicenseInfoUpdatedEvent"/>.
    /// </summary>
    public interface ILicenseEventBridge : IEventBridge
    {
    }
}
