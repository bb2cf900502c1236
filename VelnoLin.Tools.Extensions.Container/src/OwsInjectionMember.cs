using Unity.Injection;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    /// Base of the members that tell the container how to build a registered type.
    /// </summary>
    public abstract class OwsInjectionMember
    {
        internal abstract InjectionMember ToInjectionMember();
    }

    /// <summary>
    /// Selects the constructor to use. Each argument is either a value passed as is or a
    /// <see cref="System.Type"/> that is resolved from the container.
    /// </summary>
    public class OwsInjectionConstructor : OwsInjectionMember
    {
        private readonly object[] _arguments;

        public OwsInjectionConstructor(params object[] arguments)
        {
            _arguments = arguments ?? new object[0];
        }

        internal override InjectionMember ToInjectionMember()
        {
            return new InjectionConstructor(_arguments);
        }
    }
}
