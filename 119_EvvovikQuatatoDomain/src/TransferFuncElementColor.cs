using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// A transfer function element mapping a scalar to a colour; inputs outside MinInput..MaxInput
    /// map to OutOfRangeValue, the transparent black default colour.
    /// </summary>
    public abstract class TransferFuncElementColor : TransferFuncElementBase<double, ArgbColor>
    {
        protected TransferFuncElementColor(double minValue, double maxValue)
            : base(minValue, maxValue)
        {
            OutOfRangeValue = default(ArgbColor);
        }
    }
}
