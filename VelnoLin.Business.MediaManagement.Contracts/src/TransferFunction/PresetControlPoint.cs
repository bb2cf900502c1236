using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.TransferFunction
{
    /// <summary>
    /// One control point of a transfer function preset: a position and its color.
    /// </summary>
    public class PresetControlPoint
    {
        public double Value { get; set; }

        public Color Color { get; set; }
    }
}
