using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts.Notifications;
using VelnoLin.Services.NotificationService.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using IPatientManagementHipaaConfigurationGateway = VelnoLin.Business.PatientManagement.Contracts.Configuration.IHipaaConfigurationGateway;

namespace Evvovik.Sidexis.Business.Common.Configuration.PatientManagement
{
    /// <summary>
    /// Reads and writes the HIPAA privacy settings, kept once for all stations in the global categorized
    /// configuration; settings never stored read as the defaults of <see cref="HipaaConfiguration"/>. After a
    /// save all stations (this one too) are told by a <see cref="HipaaConfigurationChangedNotification"/>; the
    /// patient management model of each station reads the settings again and publishes them as the
    /// HipaaConfigurationChangedEvent the views follow.
    /// </summary>
    public class HipaaConfigurationGateway : IPatientManagementHipaaConfigurationGateway, IHipaaConfigurationGateway, IHipaaConfigurationWriter
    {
        private readonly Func<IOwsCategorizedConfiguration> _configuration;
        private readonly Func<INotificationSender> _notificationSender;

        /// <param name="configuration">Holds the settings.</param>
        /// <param name="notificationSender">Tells the stations about saved settings; null: nobody is told.</param>
        public HipaaConfigurationGateway(IOwsCategorizedConfiguration configuration, INotificationSender notificationSender = null)
            : this(() => configuration, () => notificationSender)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Takes the services through functions called on each use, so the gateway can be built before they are
        /// registered. The sender function may return null.
        /// </summary>
        internal HipaaConfigurationGateway(Func<IOwsCategorizedConfiguration> configuration, Func<INotificationSender> notificationSender)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _notificationSender = notificationSender ?? (() => null);
        }

        private IOwsCategorizedConfiguration Configuration =>
            _configuration() ?? throw new InvalidOperationException("No categorized configuration is available.");

        public HipaaConfiguration GetHipaaConfiguration()
        {
            return Configuration.LoadGlobalConfigurationFor<HipaaConfiguration>() ?? new HipaaConfiguration();
        }

        public async Task<HipaaConfiguration> GetHipaaConfigurationAsync(CancellationToken cancellationToken = default)
        {
            return await Configuration.LoadGlobalConfigurationForAsync<HipaaConfiguration>(cancellationToken).ConfigureAwait(false)
                   ?? new HipaaConfiguration();
        }

        Task<HipaaConfiguration> IHipaaConfigurationGateway.GetHipaaConfigurationAsync()
        {
            return GetHipaaConfigurationAsync();
        }

        /// <summary>
        /// Stores the flags of <paramref name="hipaaConfigData"/> (see <see cref="HipaaConfigurationModel"/>), then
        /// tells all stations that the settings changed.
        /// </summary>
        public void SaveHipaaConfiguration(HipaaConfigData hipaaConfigData)
        {
            new HipaaConfigurationModel(Configuration).SaveHipaaConfiguration(hipaaConfigData);

            _notificationSender()?.Inform(new HipaaConfigurationChangedNotification());
        }
    }
}
