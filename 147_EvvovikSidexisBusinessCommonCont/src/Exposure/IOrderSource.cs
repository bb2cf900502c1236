/*
 * Base of every order source state, exposing the order model and IsCompatibleToFmx.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    using VelnoLin.Business.OrderManagement.Contracts;

    public interface IOrderSource
    {
        IOrderModel OrderModel { get; }

        bool IsCompatibleToFmx { get; }
    }
}
