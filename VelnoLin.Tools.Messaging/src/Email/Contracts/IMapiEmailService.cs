using System.Collections.Generic;

namespace VelnoLin.Tools.Messaging.Email.Contracts
{
    /// <summary>
    /// Hands an e-mail with file attachments to the system's MAPI mail client (Outlook or another
    /// registered client).
    /// </summary>
    public interface IMapiEmailService
    {
        /// <summary>
        /// When set, <see cref="IsOutlookProfileConfigured"/> skips the detection and reports true.
        /// </summary>
        bool ForceDetectionOverrule { get; set; }

        /// <summary>
        /// True if a mail profile of the MAPI client is configured for the current user.
        /// </summary>
        bool IsOutlookProfileConfigured();

        /// <summary>
        /// Creates a mail with the given files attached. With <paramref name="sendDirectly"/> the mail
        /// is sent without showing it; otherwise the client's compose window is opened.
        /// Throws an OwsCreateException whose message holds "MAIL01" if the mail could not be
        /// created, or "MAIL02" if the attachments could not be attached.
        /// </summary>
        void WriteMail(IEnumerable<string> attachments, string subject, string body, string recipientAddress, bool sendDirectly);
    }
}
