/*
 * Plain mutable pair of a horizontal position and an ARGB color, used as a transfer-function
 * control point; neither property is validated, and both hold default values after the
 * parameterless constructor.
 */
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain.TransferFunctions
{
    public class TFControlPoint
    {
        public TFControlPoint()
        {
        }

        public double PosX
        {
            get
            {
                return _posX;
            }
            set
            {
                _posX = value;
            }
        }

        public ArgbColor Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        private double _posX;
        private ArgbColor _color;
    }
}
