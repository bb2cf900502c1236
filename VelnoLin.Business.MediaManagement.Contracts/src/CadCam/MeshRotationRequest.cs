namespace VelnoLin.Business.MediaManagement.Contracts.CadCam
{
    /// <summary>
    /// A request to turn all meshes of a CAD/CAM case by <see cref="Angle"/> degrees about one of
    /// the case's axes (<see cref="AxisIndex"/> 0, 1 or 2).
    /// </summary>
    public sealed class MeshRotationRequest
    {
        public MeshRotationRequest(int axisIndex, double angle)
        {
            AxisIndex = axisIndex;
            Angle = angle;
        }

        public int AxisIndex { get; }

        public double Angle { get; }

        public override string ToString() => $"axis {AxisIndex}: {Angle}°";
    }
}
