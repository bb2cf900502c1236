/*
 * Decides whether two order production configurations differ by settling identity, null and type
 * cases first, then delegating to an IsModified on their item collections.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    public static class OrderProductionConfigurationExtensions
    {
        public static bool IsModified(this OrderProductionConfiguration x, OrderProductionConfiguration y)
        {
            // The same instance, including both being null, counts as unmodified.
            if (ReferenceEquals(x, y)) return false;
            if (ReferenceEquals(x, null)) return true;
            if (ReferenceEquals(y, null)) return true;
            if (x.GetType() != y.GetType()) return true;

            return x.OrderProductionConfigurationItems.IsModified(y.OrderProductionConfigurationItems);
        }
    }
}
