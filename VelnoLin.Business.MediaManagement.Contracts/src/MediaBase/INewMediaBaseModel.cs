using VelnoLin.Business.OrderManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A newly created medium that is not stored yet.
    /// </summary>
    public interface INewMediaBaseModel : IMediaBaseModel
    {
        /// <summary>Assigns the order the medium was acquired for (before it is stored).</summary>
        void SetOrder(IOrderModel order);
    }
}
