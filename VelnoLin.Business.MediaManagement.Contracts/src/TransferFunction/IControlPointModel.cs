using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.TransferFunction
{
    /// <summary>
    /// One control point of a transfer function: the volume value it stands at, the color (with
    /// opacity as alpha) it maps that value to, and the offset by which its value is currently shifted.
    /// </summary>
    public interface IControlPointModel
    {
        double Value { get; }

        Color Color { get; }

        double CurrentValueOffset { get; }
    }
}
