/*
 * Registers the raw data eraser's parts with the container during pre-initialization, and only in
 * the Server role. These parts are a set of facades, one shared scheduler and the eraser service,
 * which is also hosted under the name "rawDataEraser".
 */
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.Api.RawDataEraser.V3;
using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;
using Evvovik.RawDataEraser.ServiceImplementation.Internal.V2;
using Evvovik.Sidexis.Business.Common.RawDataEraser;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.RawDataEraser.ServiceImplementation.Internal.V3;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
    [OwsModule(ModuleName = "Evvovik.RawDataEraser.ServiceImplementation",
               IncludeInRoles = "Server")]
    public class Module : OwsModuleBase
    {
        #region Overrides

        public override void OnPreInitialization(IOwsContainer container)
        {
            // The logging service is resolved inside the factory, so it is looked up only when the
            // logger facade is created, and the logger is named "RawDataEraserContext".
            container.Fluent(c =>
            {
                c.Register(() => new LoggerFacade(container.Resolve<VelnoLin.Fundamentals.Logging.Contracts.ILoggerService>().GetLogger("RawDataEraserContext")))
                 .SetRole<ILoggerFacade>();
            });
            container.Register<IPatientManagerFacade, PatientManagerFacade>();
            container.Register<IMediaSummaryGatewayFacade, MediaSummaryGatewayFacade>();
            container.Register<INamespaceLocatorFacade, NamespaceLocatorFacade>();
            container.Register<IMetadataFacade, MetadataFacade>();

            // The container facade wraps this same container and is handed out as one shared
            // instance.
            container.RegisterSingletonInstance<IOwsContainerFacade>(new OwsContainerFacade(container));
            container.RegisterSingletonInstance<IRawDataEraserScheduler, RawDataEraserScheduler>();
            // The service is registered for resolution and then, as a separate step, exposed as a
            // host under "rawDataEraser".
            container.Register<IRawDataEraserService, RawDataEraserServiceHost>();
            container.RegisterHost<IRawDataEraserService, RawDataEraserServiceHost>("rawDataEraser");
        }

        #endregion
    }
}
