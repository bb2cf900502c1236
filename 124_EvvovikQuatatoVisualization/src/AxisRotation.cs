/*
 * Holds one rotation step: an axis, an angle and an interaction state, all fixed by the
 * constructor and exposed read-only; the constructor stores the arguments as given, without
 * checks.
 */
namespace Evvovik.Quatato.Visualization
{
    public class AxisRotation
    {
        private readonly double angle;

        private readonly RotAxis rotationAxis;

        private readonly InteractionStateEnum rotationState;

        

        public AxisRotation(RotAxis currentRotationAxis, double angle, InteractionStateEnum rotationState)
        {
            this.rotationState = rotationState;
            rotationAxis = currentRotationAxis;
            this.angle = angle;
        }

        public double Angle => angle;

        public RotAxis RotationAxis => rotationAxis;

        public InteractionStateEnum RotationState => rotationState;



    }
}
