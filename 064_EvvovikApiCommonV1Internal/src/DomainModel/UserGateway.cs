using VelnoLin.Business.UserManagement.Contracts;
using Evvovik.Api.Common.V1.DomainModel;

namespace Evvovik.Api.Common.V1.Internal.DomainModel
{
    /// <summary>
    /// The first API version's user gateway: the second version's.
    /// </summary>
    internal class UserGateway : V2.Internal.DomainModel.UserGateway, IUserGateway
    {
        public UserGateway(IUserManager userManager)
            : base(userManager)
        {
        }
    }
}
