using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.OrderManagement.Contracts
{
    /// <summary>
    /// An order that records the radiology technician who carried it out.
    /// </summary>
    public interface IAccessRadiologyTech
    {
        IUserModel RadiologyTech { get; set; }
    }
}
