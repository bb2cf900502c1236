using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Representation of colors to use instead of the LUT in case the value of the square is beyond the constraints
    /// </summary>
    public class OutOfRangeColors
    {
        /// <summary>
        /// Representation of the color to display in case value is below display window
        /// </summary>
        private readonly ArgbColor m_minColor;

        /// <summary>
        /// Representation of the color to display in case value is above display window
        /// </summary>
        private readonly ArgbColor m_maxColor;

        /// <summary>
        /// Constructor for the default <see cref="OutOfRangeColors"/>.
        /// </summary>
        /// <param name="minColor">The parameter <see cref="MinColor"/></param>
        /// <param name="maxColor">The parameter <see cref="MaxColor"/></param>
        public OutOfRangeColors(ArgbColor minColor, ArgbColor maxColor)
        {
            // Both colors are fixed at construction and never change afterward.
            m_minColor = minColor;
            m_maxColor = maxColor;
        }

        /// <summary>
        /// Representation of the color to display in case value is below display window
        /// </summary>
        public ArgbColor MinColor
        {
            get
            {
                return m_minColor;
            }
        }

        /// <summary>
        /// Representation of the color to display in case value is above display window
        /// </summary>
        public ArgbColor MaxColor
        {
            get
            {
                return m_maxColor;
            }
        }
    }
}
