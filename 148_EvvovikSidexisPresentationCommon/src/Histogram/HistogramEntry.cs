/*
 * Holds one histogram bin as two read-only doubles that are set once in the constructor:
 * BinPosition returns the first constructor argument and BinCount returns the second.
 */
namespace Evvovik.Sidexis.Presentation.Common.Histogram
{
    public class HistogramEntry
    {
        private readonly double _binDensity;
        private readonly double _binCount;

        public HistogramEntry(double binDensity, double binCount)
        {
            _binDensity = binDensity;
            _binCount = binCount;
        }

        public double BinPosition => _binDensity;
        public double BinCount => _binCount;
    }
}
