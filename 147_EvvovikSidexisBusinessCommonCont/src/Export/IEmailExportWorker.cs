using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public interface IEMailExportWorker
    {
        /// <summary>
        /// Sends the mail.
        /// </summary>
        /// <param name="exportPayload">The export payload.</param>
        void SendMail(EMailExportPayload exportPayload);

        bool CanSendMail();
    }
}
