/*
 * Variant of OrderProductionConfiguration with the same partner lookup and the same TypeIdentifier
 * string. Unlike that class, its item list can be replaced as a whole through the property setter.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Business.Model.Contracts.Configuration;

    public class OrderProductionConfiguration_V1 : IVersionableConfiguration
    {
        private List<OrderProductionConfigurationItem_V1> _orderProductionConfigurationItems;

        public OrderProductionConfiguration_V1()
        {
            _orderProductionConfigurationItems = new List<OrderProductionConfigurationItem_V1>();
        }

        public List<OrderProductionConfigurationItem_V1> OrderProductionConfigurationItems
        {
            get => _orderProductionConfigurationItems;
            // Assigning a new list replaces the list that the indexer searches. Later lookups see
            // only the new list's items, and a null list makes the indexer throw.
            set => _orderProductionConfigurationItems = value;
        }

        public OrderProductionConfigurationItem_V1 this[string selectedPartner] =>
            _orderProductionConfigurationItems.FirstOrDefault(item => item.PartnerName.Equals(selectedPartner));

        public string TypeIdentifier => "OrderProductionConfiguration";
    }
}
