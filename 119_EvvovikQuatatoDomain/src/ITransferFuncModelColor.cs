using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// A transfer function model mapping scalar values to colours.
    /// </summary>
    public interface ITransferFuncModelColor : ITransferFuncModel<double, ArgbColor>
    {
    }

    /// <summary>
    /// A transfer function model mapping scalar values to gray values.
    /// </summary>
    public interface ITransferFuncModelGray : ITransferFuncModel<double, double>
    {
    }
}
