/*
 * Tags a class with one ProvisioningType, given once to the constructor and readable afterwards
 * through a get-only property; only classes can carry it.
 */
using System;
using Evvovik.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RelatesToProvisioningTypeAttribute : Attribute
    {
        public RelatesToProvisioningTypeAttribute(ProvisioningType relatedProvisioningType)
        {
            RelatedProvisioningType = relatedProvisioningType;
        }

        public ProvisioningType RelatedProvisioningType { get; }
    }
}
