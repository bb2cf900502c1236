/*
 * Wires the raw-data eraser client into the module container in two phases: initialization
 * registers the delete-raw-data view, view model, model and controller, plus three named service
 * proxies, and startup then resolves the controller once. The startup step depends on the
 * controller registration made during initialization.
 */
using Evvovik.RawDataEraser.Client.ViewInterfaces;
using Evvovik.Sidexis.Services.Common.Contracts.InternalErasers;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace Evvovik.RawDataEraser.Client
{

    /// <summary>
    /// Loads only in the client role and after the module named Business.Sidexis3GApp, whose services this
    /// module relies on.
    /// </summary>
    [OwsModule(ModuleName = "Evvovik.RawDataEraser.Client", DependsOn = new[] { "Business.Sidexis3GApp" }, IsLegacy = false, LoadOrder = 100000, IncludeInRoles = "Client")]
    public class Module : OwsModuleBase
    {
        public override void OnInitialization(IOwsContainer container)
        {

            #region daily delete raw data backend services

            container.Register<IDeleteRawDataView, DeleteRawDataView>();
            container.Register<IDeleteRawDataViewModel, DeleteRawDataViewModel>();
            container.Register<IDeleteRawDataModel, DeleteRawDataModel>();
            // The controller is registered by its concrete type with no interface, and OnStartUp
            // resolves it by that same type.
            container.RegisterSingletonInstance<DeleteRawDataController>();

            container.RegisterClientProxy<IRawDataEraserService>("rawDataEraser");
            container.RegisterClientProxy<IMediaEraser>("IMediaEraser");
            container.RegisterClientProxy<IPatientEraser>("IPatientEraser");

            #endregion
        }

        public override void OnStartUp(IOwsContainer container)
        {
            #region Initialize DeleteRawDataController

            // The returned instance is discarded, so the call serves only to make the container
            // build the controller during startup.
            container.Resolve<DeleteRawDataController>();

            #endregion
        }
    }
}
