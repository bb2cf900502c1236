using System;

namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    /// <summary>
    /// Describes an instance the container has just created.
    /// </summary>
    public class OwsInterceptionInfo
    {
        public OwsInterceptionInfo(object instance, Type registeredType, string name)
        {
            Instance = instance;
            RegisteredType = registeredType;
            Name = name;
        }

        public object Instance { get; }

        public Type RegisteredType { get; }

        public string Name { get; }
    }
}
