using System;

namespace Evvovik.Quatato.Visualization {
    /// <summary>
    /// The priority of an object - needed for ordering objects such
    /// as clipping planes during rendering, and interactors during interaction
    /// </summary>
    public class PriorityInfo : IComparable<PriorityInfo> {
        private double _value;

        public double Value {
            get { return _value; }
            
            // Only code in this assembly can change a priority; any list sorted earlier must be
            // sorted again afterwards.
            internal set {
                _value = value; }

        }

        public PriorityInfo(double value) {
            Value = value;
        }

        #region IComparable<PriorityInfo> Members

        public int CompareTo(PriorityInfo other) {
            // Compares by value only, so a lower value sorts first; passing null as other throws
            // NullReferenceException.
            return Value.CompareTo(other.Value);
        }

        #endregion
    }
}
