/*
 * Maps each prototype chain factory to the provisioning type named by the
 * RelatesToProvisioningTypeAttribute on its concrete class, and returns a dictionary with one
 * factory per type. ToProvisioningTypeDictionary gets each key through
 * ExtractRelatedInstallationPackage. It fails if a factory class lacks the attribute, or if two
 * factories claim the same type.
 */
namespace Evvovik.Business.Provisioning.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using Attributes;
	using Contracts;
	
	public static class CommandPrototypeFactoryExtensions
	{
		/// <exception cref="InvalidOperationException">
		///		>  Factories has more than one candidate for the same Provisioning Type.
		/// </exception>
		internal static IDictionary<ProvisioningType, IProvisioningCommandPrototypeChainFactory> ToProvisioningTypeDictionary

			(this IEnumerable<IProvisioningCommandPrototypeChainFactory> factories)
		{
			// ToLookup enumerates the factories right away, so a factory without the attribute
			// throws here, before any duplicate check.
			ILookup<ProvisioningType, IProvisioningCommandPrototypeChainFactory> factoryLookUp =
				factories.ToLookup(factory => ExtractRelatedInstallationPackage(factory.GetType()), factory => factory);

			// Only the first group found with more than one factory is reported; further
			// conflicting groups are not mentioned in the message.
			IGrouping<ProvisioningType, IProvisioningCommandPrototypeChainFactory> multipleCandidatesGrouping = factoryLookUp.FirstOrDefault(lu => lu.Count() > 1);

			if (multipleCandidatesGrouping == null || multipleCandidatesGrouping.Any() == false)
			{
				// Every group reaching this point holds exactly one factory, so Single picks it
				// out without throwing.
				return factoryLookUp.ToDictionary(keySel => keySel.Key, valSel => valSel.Single());
			}

			ProvisioningType provisioningType = multipleCandidatesGrouping.Key;

			IEnumerable<string> multipleRegisteredFactoryNames = multipleCandidatesGrouping.Select(factory => factory.GetType().Name);
			// For example, factories named A and B give "A and B" in the message.
			string names = string.Join(" and ", multipleRegisteredFactoryNames);

			throw new InvalidOperationException(

				new StringBuilder()
					.Append("The are multiple provisioning command prototype factories registered for ")
					.Append(Enum.GetName(typeof(ProvisioningType), provisioningType) + "' ")
					.Append("Candidates are '" + names + "'.")
					.ToString()
				);
		}

		/// <exception cref="Exception">
		///		> Unable to extract related installation package for command prototype chain factory type' " +
		///		> <paramref name="factoryType"/>.Name + "'.".
		/// </exception>
		private static ProvisioningType ExtractRelatedInstallationPackage(MemberInfo factoryType)
		{
			// The attribute is checked first so that a missing attribute raises this descriptive
			// exception instead of failing on the property access.
			return
				factoryType.IsDefined(typeof(RelatesToProvisioningTypeAttribute))
				?	factoryType.GetCustomAttribute<RelatesToProvisioningTypeAttribute>().RelatedProvisioningType

				: throw new Exception("Unable to extract related installation package for command prototype chain factory type' " + factoryType.Name + "'.");
		}
	}
}
