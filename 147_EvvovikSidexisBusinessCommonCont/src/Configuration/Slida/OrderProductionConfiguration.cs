/*
 * Stores order production settings per partner as a versionable configuration. The item list is
 * created once and only changed in place. The string indexer returns the first item whose
 * PartnerName equals the given partner, or null when no item matches.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Business.Model.Contracts.Configuration;

    public class OrderProductionConfiguration : IVersionableConfiguration
    {
        private readonly List<OrderProductionConfigurationItem> _orderProductionConfigurationItems;

        public OrderProductionConfiguration()
        {
            _orderProductionConfigurationItems = new List<OrderProductionConfigurationItem>();
        }

        public List<OrderProductionConfigurationItem> OrderProductionConfigurationItems => _orderProductionConfigurationItems;

        /// <summary>
        /// Matching uses string.Equals, so it is ordinal and case-sensitive. PartnerName is called
        /// on each item it checks, so those items need a non-null name.
        /// </summary>
        public OrderProductionConfigurationItem this[string selectedPartner] =>
            _orderProductionConfigurationItems.FirstOrDefault(item => item.PartnerName.Equals(selectedPartner));

        public string TypeIdentifier => "OrderProductionConfiguration";
    }
}
