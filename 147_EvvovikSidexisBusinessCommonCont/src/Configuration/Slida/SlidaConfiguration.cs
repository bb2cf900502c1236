/*
 * Serializable station settings that are also handed to token processing through
 * ISlidaConfiguration. The explicit interface methods only return the matching properties, so
 * readers through the interface see exactly the stored values.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
    using VelnoLin.Business.Model.Contracts.Configuration;

    /// <summary>
    /// This is publicly available because it is used for serialization. It gives the token
    /// processing the station's SLIDA settings.
    /// </summary>
    public class SlidaConfiguration : IVersionableConfiguration, ISlidaConfiguration
    {
        public string Receiver { get; set; }
        public string MailboxFile { get; set; }
        public bool SingleOrderAccept { get; set; }
        public bool AcceptOrdersAfterPatientLogin { get; set; }
        public bool OrdersCanBeAcceptedHere { get; set; }
        public string EncodingPage { get; set; }

        public bool IsUserEdited { get; set; }

        /// <summary>
        /// A new instance, or a deserialized one lacking this value, counts as enabled.
        /// </summary>
        public bool IsSlidaEnabled { get; set; } = true;

        public string TypeIdentifier => "SlidaConfiguration";
        public bool IsRelevantForNotification => false;

        /// <summary>
        /// Explicit implementation keeps these getters off the class's public surface; they are
        /// reachable only through an ISlidaConfiguration reference.
        /// </summary>
        string ISlidaConfiguration.GetMailboxFileName() => MailboxFile;

        bool ISlidaConfiguration.GetIsAcceptOrdersAfterPatientLogin() => AcceptOrdersAfterPatientLogin;

        bool ISlidaConfiguration.GetOrdersCanBeAcceptedHere() => OrdersCanBeAcceptedHere;

        bool ISlidaConfiguration.GetIsSingleOrderAccept() => SingleOrderAccept;
    }
}
