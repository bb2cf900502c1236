/*
 * Immutable pair of doubles that is exposed read-only; the constructor takes the lower bound first
 * and then the upper bound.
 */
namespace Evvovik.GrayScaleEditor
{
    internal struct Bounds
    {
        private readonly double _lowerBound;
        private readonly double _upperBound;

        public Bounds(double lowerBound, double upperBound)
        {
            _upperBound = upperBound;
            _lowerBound = lowerBound;
        }

        public double LowerBound { get { return _lowerBound; } }
        public double UpperBound { get { return _upperBound; } }
    }
}
