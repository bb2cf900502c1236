/*
 * Prioritized item whose promotion state comes from a set of bound promoter objects checked by a
 * pluggable predicate. Callers bind or unbind promoters, and IsPromoted asks the handler about
 * each one. Priority is fixed at construction and drives ordering through CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Quatato.Visualization
{
    public class PrioritizedPromotableItem : IPrioritizedPromotableItem
    {
        private readonly PriorityInfo _mPriority;
        protected Func<Object, bool> m_PromotionCheckHandler;
        private readonly List<Object> _promoters;

        #region IPrioritizedPromotableItem Members

        public PriorityInfo Priority
        {
            get { return _mPriority; }
        }

        public int CompareTo(IPrioritizedItem other)
        {
            // Negated so that sorting places items PriorityInfo ranks greater first.
            return -Priority.CompareTo(other.Priority);
        }

        public virtual Func<Object, bool> PromotionCheckHandler
        {
            get
            {
                return m_PromotionCheckHandler;
            }
            set
            {
                m_PromotionCheckHandler = value;
            }
        }


        /// <summary>
        /// Binding the same promoter twice has no effect, so the list holds each promoter once.
        /// </summary>
        public void BindPromoter(Object promoter)
        {
            if (_promoters.Contains(promoter))
            {
                return;
            }
            _promoters.Add(promoter);
        }

        public void UnbindPromoter(Object promoter)
        {
            if (!_promoters.Contains(promoter))
            {
                return;
            }
            _promoters.Remove(promoter);
        }

        public void UnbindAllPromoters()
        {
            _promoters.Clear();
        }

        /// <summary>
        /// Without promoters or without a handler the item is never promoted; otherwise any one
        /// promoter the handler accepts is enough.
        /// </summary>
        public bool IsPromoted()
        {
            if (_promoters.Count == 0)
            {
                return false;
            }

            if (m_PromotionCheckHandler == null)
            {
                return false;
            }

            return _promoters.Any(promoter => m_PromotionCheckHandler(promoter));
        }

        /// <summary>
        /// The promoter list is created here, so every bind call has a list to work on.
        /// </summary>
        protected PrioritizedPromotableItem(PriorityInfo priority)
        {
            _promoters = new List<Object>();

            _mPriority = priority;
        }
        #endregion
    }
}
