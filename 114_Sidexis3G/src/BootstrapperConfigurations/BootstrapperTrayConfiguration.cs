/*
 * Registers the tray bar's presentation types in the container: the command tray item, the balloon
 * indicator and the window indicator, each as a view interface and a view model interface mapped
 * to concrete classes. ConfigureContainer calls the six private helpers in a fixed order, view
 * before view model for each pair, and holds no state of its own. The helpers use plain Register
 * rather than the singleton registration used for the notification services.
 */
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;
using Evvovik.Sidexis.Presentation.Common.Traybar;

namespace Sidexis3G.BootstrapperConfigurations
{
	public class BootstrapperTrayConfiguration : OwsBootstrapperConfigurationBase
	{
		public override void ConfigureContainer(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			this.RegisterCommandTraybarItemView(container);
			this.RegisterCommandTraybarItemViewModel(container);
			this.RegisterBalloonIndicatorView(container);
			this.RegisterBalloonIndicatorViewModel(container);
			this.RegisterWindowIndicatorView(container);
			this.RegisterWindowIndicatorViewModel(container);
		}

		private void RegisterCommandTraybarItemView(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			// Each mapping passes an empty OwsInjectionMember array, so no extra injection members
			// are added for the concrete type.
			container.Register<ICommandTraybarItemView, CommandTraybarItemView>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}

		private void RegisterCommandTraybarItemViewModel(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			container.Register<ICommandTraybarItemViewModel, CommandTraybarItemViewModel>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}

		private void RegisterBalloonIndicatorView(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			container.Register<IBalloonIndicatorView, BalloonIndicatorView>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}

		private void RegisterBalloonIndicatorViewModel(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			// View models are registered under their own interfaces, separately from the views, so
			// each can be resolved on its own.
			container.Register<IBalloonIndicatorViewModel, BalloonIndicatorViewModel>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}

		private void RegisterWindowIndicatorView(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			container.Register<IWindowIndicatorView, WindowIndicatorView>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}

		private void RegisterWindowIndicatorViewModel(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			container.Register<IWindowIndicatorViewModel, WindowIndicatorViewModel>(new VelnoLin.Tools.Extensions.Container.OwsInjectionMember[0]);
		}
	}
}
