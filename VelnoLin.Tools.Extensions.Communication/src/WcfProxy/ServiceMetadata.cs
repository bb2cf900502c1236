using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace VelnoLin.Tools.Communication
{
    /// <summary>
    /// Describes the WCF service contract <typeparamref name="TContract"/> for the proxies made of it.
    /// </summary>
    public class ServiceMetadata<TContract>
        where TContract : class
    {
        public ServiceMetadata()
        {
            if (!typeof(TContract).IsInterface || !Attribute.IsDefined(typeof(TContract), typeof(ServiceContractAttribute), false))
            {
                throw new ArgumentException($"{typeof(TContract).FullName} is no service contract interface.");
            }
        }

        public Type ContractType => typeof(TContract);

        /// <summary>The contract's name as the service knows it (the [ServiceContract] name, else the interface name).</summary>
        public string ContractName => ContractDescription.GetContract(typeof(TContract)).Name;
    }
}
