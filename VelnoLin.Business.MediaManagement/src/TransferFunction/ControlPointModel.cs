using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;

namespace VelnoLin.Business.MediaManagement.TransferFunction
{
    /// <summary>A control point of a transfer function (see <see cref="IControlPointModel"/>); immutable.</summary>
    public class ControlPointModel : IControlPointModel
    {
        /// <summary>
        /// Kept as given; there is no range or order check here.
        /// </summary>
        public ControlPointModel(double value, Color color, double currentValueOffset)
        {
            Value = value;
            Color = color;
            CurrentValueOffset = currentValueOffset;
        }

        public double Value { get; }

        public Color Color { get; }

        public double CurrentValueOffset { get; }

        public override string ToString() => $"{Value} (+{CurrentValueOffset}): {Color}";
    }
}
