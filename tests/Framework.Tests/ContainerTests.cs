using System.Linq;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Toolbar;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Every test builds its own container, so registrations never carry over from one test to
    /// another.
    /// </summary>
    public class ContainerTests
    {
        public interface IRoleA
        {
        }

        public interface IRoleB
        {
        }

        public interface IPlugin
        {
        }

        /// <summary>
        /// One class implements all three roles, so a test can tell whether two roles resolve to
        /// the same instance.
        /// </summary>
        public class Service : IRoleA, IRoleB, IPlugin
        {
        }

        public interface IConfigured
        {
        }

        /// <summary>
        /// The constructor takes a plain string as well as a service, so the container cannot build
        /// this alone. The string comes from an injection constructor or from a Func argument.
        /// </summary>
        public class Configured : IConfigured
        {
            public Configured(string text, IGreeter greeter)
            {
                Text = text;
                Greeter = greeter;
            }

            public string Text { get; }

            public IGreeter Greeter { get; }
        }

        [Fact]
        public void Register_IsPerRequest_RegisterSingletonInstance_IsShared()
        {
            IOwsContainer container = new OwsContainer();
            container.Register<IGreeter, Greeter>();
            container.RegisterSingletonInstance<IRoleB, Service>();

            Assert.NotSame(container.Resolve<IGreeter>(), container.Resolve<IGreeter>());
            Assert.Same(container.Resolve<IRoleB>(), container.Resolve<IRoleB>());
            // The container resolves itself as IOwsContainer without that being registered here.
            Assert.Same(container, container.Resolve<IOwsContainer>());
        }

        public class DisposableService : System.IDisposable
        {
            public int DisposeCount { get; private set; }

            public void Dispose() => DisposeCount++;
        }

        [Fact]
        public void Dispose_DisposesOwnedSingletons_AlsoWhenContainerHoldsItself()
        {
            IOwsContainer container = new OwsContainer();
            // The container is registered as its own singleton, and Dispose must still reach the
            // other singletons.
            container.RegisterSingletonInstance<IOwsContainer>(container);
            container.RegisterSingletonInstance<DisposableService>();
            var service = container.Resolve<DisposableService>();

            container.Dispose();

            // Exactly one call: a second would mean the service was disposed twice.
            Assert.Equal(1, service.DisposeCount);
        }

        [Fact]
        public void Fluent_SingletonWithSeveralRoles_IsOneInstance_PerRequestIsNot()
        {
            IOwsContainer container = new OwsContainer();
            // Both roles sit on one registration, so Singleton gives IRoleA and IRoleB the same
            // instance.
            container.Fluent(c => c.RegisterType<Service>().SetRole<IRoleA>().SetRole<IRoleB>().Singleton());
            container.Fluent(c => c.Register(() => new Greeter()).SetRole<IGreeter>().PerRequest());

            Assert.Same(container.Resolve<IRoleA>(), container.Resolve<IRoleB>());
            Assert.NotSame(container.Resolve<IGreeter>(), container.Resolve<IGreeter>());
            Assert.True(container.IsTypeRegistered<IRoleA>());
            // Service implements IPlugin, but only roles set explicitly count as registered.
            Assert.False(container.IsTypeRegistered<IPlugin>());
        }

        [Fact]
        public void AddToRoles_And_NamedRegistrations_AreReturnedByResolveAll()
        {
            IOwsContainer container = new OwsContainer();
            var first = new Service();
            container.Fluent(c => c.RegisterSingletonInstance(first).AddToRoles<IPlugin>());
            // The unnamed role and the named registrations are all returned by ResolveAll, three
            // in all.
            container.Fluent(c => c.RegisterType<Service>().AddToRoles<IPlugin>("second"));
            container.RegisterSingletonInstance<IPlugin, Service>("third");

            var all = container.ResolveAll<IPlugin>().ToList();

            Assert.Equal(3, all.Count);
            Assert.Contains(first, all);
            Assert.Same(container.Resolve<IPlugin>("third"), container.Resolve<IPlugin>("third"));
        }

        /// <summary>As 148's RegisterToolbar registers and names each module's toolbar model (the light desk's, the compare's, ...).</summary>
        [Fact]
        public void RegisterSingletonInstance_SameInterfaceClassAndNameAgain_IsANewInstance()
        {
            IOwsContainer container = new OwsContainer();
            var toolbarKey = typeof(IToolbarView).FullName;
            container.RegisterSingletonInstance<IToolbarModel, ToolbarModel>(toolbarKey);
            var lightDesk = container.Resolve<IToolbarModel>(toolbarKey);
            // Registering again under the same interface, class and name gives a new singleton.
            // Later resolves return that one, not the first.
            container.RegisterSingletonInstance<IToolbarModel, ToolbarModel>(toolbarKey);
            var compare = container.Resolve<IToolbarModel>(toolbarKey);

            Assert.NotSame(lightDesk, compare);
            Assert.Same(compare, container.Resolve<IToolbarModel>(toolbarKey));
        }

        [Fact]
        public void InjectionConstructor_PassesValuesAndResolvesTypes()
        {
            IOwsContainer container = new OwsContainer();
            container.RegisterSingletonInstance<IGreeter, Greeter>();
            // A Type argument is resolved from the container, and any other value is passed as it
            // stands.
            container.RegisterSingletonInstance<Configured>(new OwsInjectionConstructor("section", typeof(IGreeter)));

            var configured = container.Resolve<Configured>();

            Assert.Equal("section", configured.Text);
            Assert.Same(container.Resolve<IGreeter>(), configured.Greeter);
        }

        /// <summary>As the light desk's module gives its zone layout template the layout template role.</summary>
        [Fact]
        public void Fluent_RoleOfATypeRegisteredWithAnInjectionConstructor_ResolvesThatRegistration()
        {
            IOwsContainer container = new OwsContainer();
            container.RegisterSingletonInstance<IGreeter, Greeter>();
            container.RegisterSingletonInstance<Configured>(new OwsInjectionConstructor("zone", typeof(IGreeter)));
            // The role picks up the earlier injection-constructor registration of Configured, so
            // the "zone" string is not lost.
            container.Fluent(c => c.RegisterType<Configured>().SetRole<IConfigured>().Singleton());

            var configured = (Configured)container.Resolve<IConfigured>();

            Assert.Equal("zone", configured.Text);
            Assert.Same(container.Resolve<Configured>(), configured);
        }

        [Fact]
        public void FuncWithArgument_AsTheExposuresLayoutManagerResolvesIt_BuildsWithTheArgumentAndTheContainersServices()
        {
            IOwsContainer container = new OwsContainer();
            container.RegisterSingletonInstance<IGreeter, Greeter>();
            // Registered without a string, so the string can only come through the Func argument.
            container.Register<Configured>();

            // The Func's argument fills the string parameter, and the container supplies the
            // greeter.
            var configured = container.Resolve<System.Func<string, Configured>>().Invoke("order");

            Assert.Equal("order", configured.Text);
            Assert.Same(container.Resolve<IGreeter>(), configured.Greeter);
        }

        [Fact]
        public void RegisterAndResolveSingletonInstance_SharesInstanceUnderAllRoles()
        {
            IOwsContainer container = new OwsContainer();

            // The first type is the class and the rest are roles. The class itself also resolves
            // to the same instance.
            var instance = container.RegisterAndResolveSingletonInstance(typeof(Service), typeof(IRoleA), typeof(IRoleB));

            Assert.Same(instance, container.Resolve<IRoleA>());
            Assert.Same(instance, container.Resolve<IRoleB>());
            Assert.Same(instance, container.Resolve<Service>());
        }

        [Fact]
        public void OnInstanceCreated_ReportsBuiltInstances()
        {
            IOwsContainer container = new OwsContainer();
            container.Register<IGreeter, Greeter>();
            object seen = null;
            // The callback sees every built instance, so it keeps only the Greeter.
            container.OnInstanceCreated(info => { if (info.Instance is Greeter) seen = info.Instance; });

            var greeter = container.Resolve<IGreeter>();

            Assert.Same(greeter, seen);
        }
    }
}
