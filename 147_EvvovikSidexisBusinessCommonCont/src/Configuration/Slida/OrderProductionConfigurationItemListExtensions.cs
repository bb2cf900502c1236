namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    using System.Collections.Generic;

    public static class OrderProductionConfigurationItemListExtensions
    {
        /// <summary>
        /// Compares two partner lists entry by entry with EqualsByValue. The same list, or both null,
        /// is unmodified; one null, a different count, or any entry differing at the same position
        /// counts as modified.
        /// </summary>
        public static bool IsModified(this List<OrderProductionConfigurationItem> x, List<OrderProductionConfigurationItem> y)
        {
            if (ReferenceEquals(x, y)) return false;
            if (ReferenceEquals(x, null)) return true;
            if (ReferenceEquals(y, null)) return true;
            if (x.Count != y.Count) return true;

            for (var index = 0; index < x.Count; index++)
            {
                if (!x[index].EqualsByValue(y[index]))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
