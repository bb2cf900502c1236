using System;
using System.Text;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.SlidaCore;
using Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.TokenProcessors;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Sidexis.Business.Common.Slida
{
    /// <summary>
    /// Processes the station's SLIDA input, the mailbox file of its SLIDA settings, each time
    /// <see cref="ProcessSlidaInputEvent"/> is published: the tokens addressed to this station (by its computer name)
    /// are carried out through the station's SLIDA services, the entries for other stations stay in the file.
    /// Nothing is read while the input is switched off or no mailbox file is set.
    /// </summary>
    public class SlidaInputHandler
    {
        private const int FileOpenMaxTries = 5;

        private readonly IOwsContainer _container;
        private readonly IOwsCategorizedConfiguration _configuration;
        private readonly ISlidaLogger _logger;

        public SlidaInputHandler(IOwsContainer container, IOwsEventAggregator eventAggregator, IOwsCategorizedConfiguration configuration, ISlidaLogger logger)
        {
            _container = container;
            _configuration = configuration;
            _logger = logger;

            eventAggregator.GetEvent<ProcessSlidaInputEvent>().Subscribe(OnProcessSlidaInput, OwsThreadOption.PublisherThread, true);
        }

        private void OnProcessSlidaInput(ProcessSlidaInputEventArgs args)
        {
            var settings = _configuration.LoadStationSpecificConfigurationFor<SlidaConfiguration>();
            if (!settings.IsSlidaEnabled || string.IsNullOrWhiteSpace(settings.MailboxFile))
            {
                return;
            }

            var context = new TokenProcessingContext
            {
                Patient = _container.Resolve<ISlidaPatientService>(),
                Media = _container.Resolve<ISlidaMediaService>(),
                Workflow = _container.Resolve<ISlidaWorkflowService>(),
                Order = _container.Resolve<ISlidaOrderService>(),
                Configuration = settings,
                Logger = _logger,
                SlidaEncoding = GetEncoding(settings.EncodingPage)
            };
            var processor = new SlidaBinaryFileProtocolProcessor(context, Environment.MachineName, FileOpenMaxTries, _container);
            try
            {
                processor.Process();
            }
            catch (Exception exception)
            {
                _logger.LogError($"Processing the SLIDA input '{settings.MailboxFile}' failed: {exception}");
            }
            finally
            {
                processor.ProcessingInfos.ForEach(_logger.LogInfo);
                processor.ProcessingWarnings.ForEach(_logger.LogWarn);
                processor.ProcessingErrors.ForEach(_logger.LogError);
            }
        }

        /// <summary>
        /// The code page (its number or name) set in the settings, else Windows' OEM code page.
        /// </summary>
        private static Encoding GetEncoding(string encodingPage)
        {
            if (string.IsNullOrWhiteSpace(encodingPage))
            {
                return new SlidaEncoding().Encoding;
            }

            return int.TryParse(encodingPage, out var codePage) ? Encoding.GetEncoding(codePage) : Encoding.GetEncoding(encodingPage);
        }
    }
}
