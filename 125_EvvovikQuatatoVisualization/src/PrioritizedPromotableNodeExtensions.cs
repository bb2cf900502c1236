/*
 * Extension methods that walk trees of prioritized, promotable items. Sort orders each level by
 * CompareTo, and the flat-list methods read leaves depth-first in the current child order.
 * Promotion-aware flattening relies on a handler pushed down the tree by SetPromotionCheckHandler,
 * so Sort and the handler setup should come before it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Quatato.Visualization
{
    public static class PrioritizedPromotableNodeExtensions
    {
        /// <summary>
        /// Depth-first, in child order; a child that is both a leaf and a node counts as a leaf,
        /// and a child of any other kind is skipped.
        /// </summary>
        public static List<TLeaf> GetFlatListOfLeaves<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node) where TLeaf: IPrioritizedPromotableItem
        {
            var list = new List<TLeaf>();
            foreach (IPrioritizedPromotableItem child in node.Children)
            {
                if (child is TLeaf)
                {
                    list.Add((TLeaf) child);
                }
                else if (child is IPrioritizedPromotableNode<TLeaf>)
                {
                    list.AddRange(((IPrioritizedPromotableNode<TLeaf>)child).GetFlatListOfLeaves());
                }
            }
            return list;
        }

        /// <summary>
        /// Sorts this node's children, then recurses into each child node, so every level ends up
        /// in priority order.
        /// </summary>
        public static void Sort<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node) where TLeaf : IPrioritizedPromotableItem
        {
            node.Children.Sort();
            foreach (var childNode in node.Children.OfType<IPrioritizedPromotableNode<TLeaf>>())
            {
                childNode.Sort();
            }
        }

        /// <summary>
        /// Promoted leaves come first, then the rest; within each group the existing tree order is
        /// kept, because no sorting happens here.
        /// </summary>
        public static List<TLeaf> GetSortedFlatListOfLeaves<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node) where TLeaf : IPrioritizedPromotableItem
        {
            var promotedLeaves = new List<TLeaf>();
            var otherLeaves = new List<TLeaf>();
            node.CollateLeaves(ref promotedLeaves,ref otherLeaves);
            promotedLeaves.AddRange(otherLeaves);
            return promotedLeaves;
        }

        /// <summary>
        /// Recursion uses the non-generic node interface, so every descendant gets the same handler
        /// whatever its leaf type.
        /// </summary>
        public static void SetPromotionCheckHandler(this IPrioritizedPromotableItem item, System.Func<object, bool> promotionCheckHandler)
        {
            item.PromotionCheckHandler = promotionCheckHandler;
            var promotableNode = item as IPrioritizedPromotableNode;
            if (promotableNode == null)
            {
                return;
            }
            foreach (var child in promotableNode.Children)
            {
                child.SetPromotionCheckHandler(promotionCheckHandler);
            }
        }

        /// <summary>
        /// A promoted node contributes all of its leaves as promoted, whatever their own state. An
        /// unpromoted node is descended into, so its promoted descendants still move forward. E.g.
        /// children A (unpromoted; a1 promoted, a2 not) then promoted leaf b give [a1, b] and [a2],
        /// so the final result is [a1, b, a2].
        /// </summary>
        private static void CollateLeaves<TLeaf>(this IPrioritizedPromotableNode<TLeaf> node, ref List<TLeaf> promotedLeaves, ref List<TLeaf> otherLeaves)
            where TLeaf : IPrioritizedPromotableItem
        {
            foreach (IPrioritizedPromotableItem child in node.Children)
            {
                var relevantList = child.IsPromoted() ? promotedLeaves : otherLeaves;
                if (child is TLeaf)
                {
                    relevantList.Add((TLeaf)child);
                }
                else if (child is IPrioritizedPromotableNode<TLeaf>)
                {
                    // Compared by reference, because both lists may be equal in content.
                    if (ReferenceEquals(relevantList, promotedLeaves))
                    {
                        relevantList.AddRange(((IPrioritizedPromotableNode<TLeaf>) child).GetFlatListOfLeaves());
                    }
                    else
                    {
                        ((IPrioritizedPromotableNode<TLeaf>)child).CollateLeaves(ref promotedLeaves, ref otherLeaves);
                    }
                }
            }
        }

    }
}
