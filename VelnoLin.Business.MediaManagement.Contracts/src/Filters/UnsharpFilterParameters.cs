
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// The handle and parameters of the unsharp mask filter.
    /// </summary>
    public sealed class UnsharpFilterParameters : IFilterHandle
    {
        public UnsharpFilterParameters()
        {
        }

        public UnsharpFilterParameters(int radius1, int radius2, int amount, int threshold)
        {
            Radius1 = radius1;
            Radius2 = radius2;
            Amount = amount;
            Threshold = threshold;
        }

        /// <summary>The five values of a classic filter setting (WWE): both radii, amount, threshold and the mode.</summary>
        public UnsharpFilterParameters(int radius1, int radius2, int amount, int threshold, int mode)
            : this(radius1, radius2, amount, threshold)
        {
            Mode = mode;
        }

        public string Name => "UnsharpFilter";

        public int Radius1 { get; }

        public int Radius2 { get; }

        public int Amount { get; }

        public int Threshold { get; }

        public int Mode { get; }
    }
}
