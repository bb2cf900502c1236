/*
 * Attaches a debug hook to the container so that each instance it creates is checked against
 * DebugRegistrationConfiguration.Registrations and, on a match, handed to the IDebugRegistrar.
 * ConfigureContainer builds one DebugInterceptionHandler holding the registrar and subscribes its
 * HandleInstanceCreated to the container's instance-created event. Each callback then makes a
 * fresh InterceptionRegistrationHandler carrying the intercepted info and a back-reference to that
 * owner, so the matching and registering delegates can reach both.
 */
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;
using VelnoLin.Tools.Extensions.Debugging.Contracts;
using VelnoLin.Tools.Extensions;
using System.Linq;

namespace Sidexis3G.BootstrapperConfigurations
{
	public class BootstrapperDebugInterceptorConfiguration : OwsBootstrapperConfigurationBase
	{
		public override void ConfigureContainer(VelnoLin.Tools.Extensions.Container.Contracts.IOwsContainer container)
		{
			DebugInterceptionHandler interceptionHandler = new DebugInterceptionHandler();
			// The registrar is resolved once here, during configuration, and shared by every later
			// callback.
			interceptionHandler.debugRegistrar = container.Resolve<IDebugRegistrar>();
			container.OnInstanceCreated(new System.Action<OwsInterceptionInfo>(interceptionHandler.HandleInstanceCreated));
		}

		private sealed class DebugInterceptionHandler
		{
			public IDebugRegistrar debugRegistrar;

			internal void HandleInstanceCreated(OwsInterceptionInfo owsInterceptionInfo)
			{
				InterceptionRegistrationHandler registrationHandler = new InterceptionRegistrationHandler();
				registrationHandler.Owner = this;
				registrationHandler.owsInterceptionInfo = owsInterceptionInfo;
				// Only the first registration whose type matches is used, so earlier entries win
				// when several types fit the same instance.
				DebugRegistrationConfiguration.Registrations.FirstOrDefault(new System.Func<DebugInterceptionRegistration, bool>(registrationHandler.MatchesInstance)).InvokeOnInstanceIfNotNull(new System.Action<DebugInterceptionRegistration>(registrationHandler.RegisterInstance));
			}
		}

		private sealed class InterceptionRegistrationHandler
		{
			public OwsInterceptionInfo owsInterceptionInfo;

			public BootstrapperDebugInterceptorConfiguration.DebugInterceptionHandler Owner;

			internal bool MatchesInstance(DebugInterceptionRegistration debugInterceptionRegistration)
			{
				// IsInstanceOfType also accepts subclasses and interface implementations, and
				// returns false for a null instance.
				return debugInterceptionRegistration.InstanceType.IsInstanceOfType(this.owsInterceptionInfo.Instance);
			}

			internal void RegisterInstance(DebugInterceptionRegistration debugInterceptionRegistration)
			{
				this.Owner.debugRegistrar.Register(this.owsInterceptionInfo.Instance, string.Empty, debugInterceptionRegistration.MustBeDestroyedWhenPatientIsRegistered);
			}
		}
	}
}
