namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// A request to rotate a slice by an angle (degrees) about one of its axes. Internal requests are
    /// the ones derived from another slice's rotation to keep slices in sync, as opposed to requests
    /// from the user's own interaction.
    /// </summary>
    public sealed class AxisRotationRequest
    {
        public AxisRotationRequest(RotationAxis rotationAxis, double angle, bool isInternal = false)
        {
            RotationAxis = rotationAxis;
            Angle = angle;
            IsInternal = isInternal;
        }

        public RotationAxis RotationAxis { get; }

        public double Angle { get; }

        public bool IsInternal { get; }
    }
}
