/*
 * Ordered, growable collection of impediments: callers fill it through the constructors, Add or
 * AddRange, then test it with IsEmpty or enumerate it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelnoLin.Fundamentals.Contracts
{
    [Serializable()]
    public class ImpedimentSet : IEnumerable<Impediment>
    {
        private List<Impediment> _impediments = new List<Impediment>();

        public ImpedimentSet() { }

        public ImpedimentSet(params Impediment[] impediments)
        {
            _impediments.AddRange(impediments);
        }

        /// <summary>
        /// Source entries are copied first and the extra ones appended after, so the new set keeps
        /// source order followed by the new items and the source is left unchanged.
        /// </summary>
        public ImpedimentSet(ImpedimentSet source, params Impediment[] impediments)
        {
            _impediments.AddRange(source);
            _impediments.AddRange(impediments);
        }

        public void Add(Impediment impediment)
        {
            _impediments.Add(impediment);
        }

        public void AddRange(IEnumerable<Impediment> impediments)
        {
            _impediments.AddRange(impediments);
        }

        /// <summary>
        /// Duplicates are kept and nothing is ever removed, so a set is empty only when nothing was
        /// added.
        /// </summary>
        public bool IsEmpty()
        {
            return _impediments.Count == 0;
        }

        /// <summary>
        /// Hands out the live list's enumerator, so adding items while iterating makes the
        /// enumeration throw.
        /// </summary>
        public IEnumerator<Impediment> GetEnumerator()
        {
            return _impediments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _impediments.GetEnumerator();
        }
    }
}
