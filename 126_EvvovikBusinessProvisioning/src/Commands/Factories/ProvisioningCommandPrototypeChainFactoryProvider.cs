/*
 * Holds one prototype chain factory per provisioning type and hands out the one that matches a
 * requested type. The constructor turns the injected factories into a dictionary keyed by
 * provisioning type. It then checks that every value defined in the ProvisioningType enum has an
 * entry, so an incomplete registration fails when the provider is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Execution;
using Evvovik.Business.Provisioning.Extensions;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    public class ProvisioningCommandPrototypeChainFactoryProvider
    {
        private readonly IDictionary<ProvisioningType, IProvisioningCommandPrototypeChainFactory> _factoryDictionary;

        public ProvisioningCommandPrototypeChainFactoryProvider(IEnumerable<IProvisioningCommandPrototypeChainFactory> prototypeChainFactories)
        {
            _factoryDictionary = prototypeChainFactories.ToProvisioningTypeDictionary();
            EnsureProvisioningTypeFactoryCompleteness();
        }

        /// <exception cref="NotSupportedException">Exception is thrown, if no prototype chain factory is
        /// associated to the provided <paramref name="provisioningType"/>.</exception>
        public IProvisioningCommandPrototypeChainFactory ProvideFor(ProvisioningType provisioningType)
        {
            // Construction already required an entry for every defined enum value. This lookup
            // therefore fails only for values outside the enum, for example one cast from an
            // arbitrary integer.
            if (_factoryDictionary.TryGetValue(provisioningType, out var prototypeChainFactory))
            {
                return prototypeChainFactory;
            }

            throw new NotSupportedException(new StringBuilder().Append("The provisioning type ")
                .Append("(").Append(LogMessageExtensions.ToLogMessageInternal(provisioningType)).Append(") ")
                .Append("is not supported.").ToString());
        }

         private void EnsureProvisioningTypeFactoryCompleteness()
        {
            // Collects all missing types at once and names them in a single comma-separated
            // message, instead of stopping at the first gap.
            var missingProvisioningTypes = Enum.GetValues(typeof(ProvisioningType))
                .Cast<ProvisioningType>().Where(definedProvisioningType => !_factoryDictionary.Keys.Contains(definedProvisioningType)).ToArray();

            if (!missingProvisioningTypes.Any()) return;
            var missingProvisioningTypeString = string.Join(", ", missingProvisioningTypes.Select(factory => factory.ToString()));
            throw new InvalidOperationException(new StringBuilder()
                    .Append("The are no registered provisioning command prototype factories for provisioning types ")
                    .Append($"'{missingProvisioningTypeString}'.")
                    .ToString());
        }
    }
}
