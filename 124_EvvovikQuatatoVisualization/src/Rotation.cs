/*
 * Holds a pair of doubles U and V, set only by the constructor; the private setters keep them
 * unchangeable from outside the class.
 */
using System.Windows;

namespace Evvovik.Quatato.Visualization
{
    public class Rotation
    {
        private double u;

        private double v;



        public Rotation(double u, double v)
        {
            U = u;

            V = v;
        }

        public double U
        {
            get => u;

            private set => u = value;
        }

        public double V
        {
            get => v;

            private set => v = value;
        }
    }
}
