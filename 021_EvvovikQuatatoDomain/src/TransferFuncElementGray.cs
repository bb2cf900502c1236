/*
 * Abstract double-to-double transfer element whose out-of-range value defaults to zero.
 */
namespace Evvovik.Quatato.Domain;

public abstract class TransferFuncElementGray : TransferFuncElementBase<double, double>
{
    protected TransferFuncElementGray(double minValue, double maxValue) : base(minValue, maxValue)
    {
        // Runs after the base constructor, so it replaces any value the base set.
        OutOfRangeValue = 0.0;
    }
}
