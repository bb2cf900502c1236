/*
 * Compares order view-models by DeltaTimeTicks, the order's age, for use as a custom sorter.
 */
using System.Collections;
using System.ComponentModel;
using Evvovik.Presentation.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// オーダーの時間を基準に、昇順降順にソートを行います。
    /// </summary>
    public class OrderTimeCustomSortLogic : IComparer
    {
        private readonly ListSortDirection _sortDirection;

        public OrderTimeCustomSortLogic(ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            _sortDirection = sortDirection;
        }

        public int Compare(object x, object y)
        {
            IOrderViewModel firstOrder = x as IOrderViewModel;
            IOrderViewModel secondOrder = y as IOrderViewModel;
            // Null items, or items that are not order view-models, compare as equal to anything.
            if (firstOrder == null || secondOrder == null)
                return 0;
            if (firstOrder.DeltaTimeTicks == secondOrder.DeltaTimeTicks)
                return 0;
            // Ascending puts younger orders first, so one made 1 minute ago sorts before one made
            // 5 minutes ago; descending reverses this.
            if (firstOrder.DeltaTimeTicks > secondOrder.DeltaTimeTicks)
                return _sortDirection == ListSortDirection.Ascending ? 1 : -1;
            return _sortDirection == ListSortDirection.Ascending ? -1 : 1;
        }
    }
}
