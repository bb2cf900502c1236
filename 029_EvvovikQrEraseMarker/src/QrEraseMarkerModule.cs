/*
 * On server roles, registers the marker as a shared single instance and registers the eraser task,
 * then resolves the task after initialization.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.QrEraseMarker
{
	[OwsModule(ModuleName = "Evvovik.QrEraseMarker", IncludeInRoles = "Server")]
	internal sealed class QrEraseMarkerModule : OwsModuleBase
	{
		public override void OnPreInitialization(IOwsContainer container)
		{
			container.RegisterSingletonInstance<QrEraserMarker>();
			container.Register<QrDataEraserTask>();
		}

		public override void OnPostInitialization(IOwsContainer container)
		{
			// Resolving the task runs its constructor, which starts the scheduler.
			container.Resolve<QrDataEraserTask>();
		}
	}
}
