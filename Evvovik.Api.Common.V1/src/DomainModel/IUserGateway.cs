namespace Evvovik.Api.Common.V1.DomainModel
{
    /// <summary>
    /// Reads the users for add-ons of the first API version.
    /// </summary>
    public interface IUserGateway : Evvovik.Api.Common.V2.DomainModel.IUserGateway
    {
    }
}
