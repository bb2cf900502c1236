/*
 * Deserialization shape of the station settings without IsUserEdited or IsSlidaEnabled. It reports
 * the same identifier, "SlidaConfiguration", and does not implement ISlidaConfiguration.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    using VelnoLin.Business.Model.Contracts.Configuration;

    /// <summary>
    /// This is only for deserialization.
    /// </summary>
    public class SlidaConfiguration_V1 : IVersionableConfiguration
    {
        public string Receiver { get; set; }
        public string MailboxFile { get; set; }
        public bool SingleOrderAccept { get; set; }
        public bool AcceptOrdersAfterPatientLogin { get; set; }
        public bool OrdersCanBeAcceptedHere { get; set; }
        public string EncodingPage { get; set; }

        public string TypeIdentifier => "SlidaConfiguration";
    }
}
