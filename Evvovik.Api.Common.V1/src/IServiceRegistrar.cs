namespace Evvovik.Api.Common.V1
{
    /// <summary>
    /// Takes the registrations of an add-on of the first API version (<see cref="IGenericClientStub.RegisterComponents"/>).
    /// </summary>
    public interface IServiceRegistrar : Evvovik.Api.Common.V2.IServiceRegistrar
    {
    }
}
