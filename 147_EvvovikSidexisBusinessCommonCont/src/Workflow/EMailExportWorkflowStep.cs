/*
 * Workflow step that sends an e-mail export, together with the immutable payload describing what
 * to send. The worker comes from a factory delegate, invoked anew in every method. The payload
 * form of CanPerform needs the worker to report it can send mail and at least one export item. The
 * parameterless Perform always throws, so only the payload overload sends. CanPerformChanged fires
 * only through the protected RaiseCanPerformChanged, which this class never calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class EMailExportWorkflowStep : IWorkflowStep<EMailExportPayload>
    {
        /// <summary>
        /// Invoked on each use rather than once, so each call gets whatever worker the factory
        /// returns at that moment.
        /// </summary>
        private readonly Func<IEMailExportWorker> _emailExportWorker;

        public EMailExportWorkflowStep(Func<IEMailExportWorker> emailExportWorker)
        {
            _emailExportWorker = emailExportWorker;
        }

        public event Action<object, EventArgs> CanPerformChanged;

        #region Implementation of IWorkflowStep

        public bool CanTerminate()
        {
            return true;
        }

        public bool CanPerform()
        {
            return _emailExportWorker().CanSendMail();
        }

        public void Perform()
        {
            throw new OwsNotSupportedException("It's not supported to call EMailExportWorkflowStep without payload.");
        }

        public void OnTerminated()
        {
        }

        #endregion

        #region Implementation of IWorkflowStep<in EMailExportPayload>

        public bool CanPerform(EMailExportPayload emailExportPayload)
        {
            // CanSendMail is checked first, so ExportItems is not enumerated when mail cannot be
            // sent. When it is evaluated, a null payload or null ExportItems throws.
            return _emailExportWorker().CanSendMail() && emailExportPayload.ExportItems.Any();
        }

        public void Perform(EMailExportPayload emailExportPayload)
        {
            // There is no readiness check here, so an empty payload reaches the worker unchanged.
            _emailExportWorker().SendMail(emailExportPayload);
        }

        #endregion

        protected void RaiseCanPerformChanged()
        {
            CanPerformChanged?.Invoke(this, new EventArgs());
        }
    }

    public class EMailExportPayload
    {
        /// <summary>
        /// Optional text fields default to empty strings rather than null. ExportItems is stored as
        /// given, so a lazy sequence is enumerated again on each use.
        /// </summary>
        public EMailExportPayload(IEnumerable<IRasterImageExportItem> exportItems, bool anonymize, VelnoLin.Business.MediaManagement.Contracts.ImportExport.CodecFileFormat codecFileFormat, string subject = "", string body = "", string recipientAddress = "", bool sendDirectly = false, bool waitforCompletion = false)
        {
            ExportItems = exportItems;
            Anonymize = anonymize;
            CodecFileFormat = codecFileFormat;
            Subject = subject;
            Body = body;
            RecipientAddress = recipientAddress;
            SendDirectly = sendDirectly;
            WaitforCompletion = waitforCompletion;
        }

        public IEnumerable<IRasterImageExportItem> ExportItems { get; private set; }

        public bool Anonymize { get; private set; }

        public VelnoLin.Business.MediaManagement.Contracts.ImportExport.CodecFileFormat CodecFileFormat { get; private set; }

        public string RecipientAddress { get; private set; }

        public string Subject { get; private set; }

        public string Body { get; private set; }

        public bool SendDirectly { get; private set; }

        public bool WaitforCompletion { get; private set; }
    }
}
