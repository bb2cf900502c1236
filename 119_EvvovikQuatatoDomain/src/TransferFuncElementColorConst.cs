using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Transfer function: const color
    /// </summary>
    public class TransferFuncElementColorConst : TransferFuncElementColor
    {
        /// <summary>
        /// Actual set color.
        /// </summary>
        private ArgbColor _color;

        /// <summary>
        /// Gets or sets the <see cref="Color"/>.
        /// </summary>
        public ArgbColor Color
        {
            get { return _color; }
            set
            {
                _color = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferFuncElementColorConst"/> class.
        /// </summary>
        public TransferFuncElementColorConst(double minValue, double maxValue)
            : base(minValue, maxValue)
        {
        }

        /// <summary>
        /// Returns the same colour for any input value; the covered range comes only from the
        /// bounds passed to the base constructor.
        /// </summary>
        protected override ArgbColor GetValueInternal(double value)
        {
            // Returns null-free only if Color was assigned; an unset colour returns the default
            // ArgbColor.
            return Color;
        }
    }
}
