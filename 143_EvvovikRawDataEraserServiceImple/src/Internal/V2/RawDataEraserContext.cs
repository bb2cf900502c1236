/*
 * Bundles the facades an eraser needs behind one object that serves both the V2 and V3 context
 * interfaces. The constructor sets every dependency once through private setters, so the set stays
 * fixed for the object's life.
 */
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.Api.RawDataEraser.V3;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
    internal class RawDataEraserContext : IRawDataEraserContext, IRawDataEraserContext2
    {
        /// <summary>
        /// These fields are not readonly, but only the private setters below write them, and only
        /// the constructor calls those setters.
        /// </summary>
        private IPatientManagerFacade _patientManager;
        private IMediaSummaryGatewayFacade _mediaSummaryGateway;
        private INamespaceLocatorFacade _namespaceRepository;
        private IMetadataFacade _metadataFacade;
        private ILoggerFacade _loggerService;
        
        /// <summary>
        /// Backs the Container property despite its different name.
        /// </summary>
        private IOwsContainerFacade _serviceProvider;

        /// <summary>
        /// Arguments are stored without null checks, so a null facade passed here surfaces only
        /// when a caller uses the matching property.
        /// </summary>
        public RawDataEraserContext(
            IPatientManagerFacade patientManager,
            IMediaSummaryGatewayFacade mediaSummaryGateway, 
            INamespaceLocatorFacade namespaceLocator, 
            IOwsContainerFacade container, 
            ILoggerFacade loggerService,
            IMetadataFacade metadataFacade)
        {
            // The order of these assignments does not matter because each one writes a separate
            // field.
            NamespaceRepository = namespaceLocator;
            PatientManager = patientManager;
            Container = container;
            MediaSummaryGateway = mediaSummaryGateway;
            LoggerService = loggerService;
            MetadataFacade = metadataFacade;
        }

        public IPatientManagerFacade PatientManager
        {
            get { return _patientManager; }
            private set
            {
                _patientManager = value;
            }
        }
        
        public IMediaSummaryGatewayFacade MediaSummaryGateway
        {
            get { return _mediaSummaryGateway; }
            private set {  _mediaSummaryGateway = value; }
        }

        /// <summary>
        /// Holds the constructor's namespaceLocator argument, and callers resolve namespaces
        /// through its GetNamespaceFor.
        /// </summary>
        public INamespaceLocatorFacade NamespaceRepository
        {
            get { return _namespaceRepository; }
            private set
            {
                _namespaceRepository = value;
            }
        }

        public IMetadataFacade MetadataFacade { get { return _metadataFacade; } private set { _metadataFacade = value; } }

        public ILoggerFacade LoggerService { get { return _loggerService; } private set { _loggerService = value; } }

        public IOwsContainerFacade Container
        {
            get { return _serviceProvider; }
            private set
            {
                _serviceProvider = value;
            }
        }
    }
}
