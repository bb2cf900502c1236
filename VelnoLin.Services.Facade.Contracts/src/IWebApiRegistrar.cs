using System.Web.Http.Controllers;

namespace VelnoLin.Services.Facade.Contracts
{
    /// <summary>
    /// Collects the Web API controllers that the service host serves; the modules add theirs while
    /// they register their components.
    /// </summary>
    public interface IWebApiRegistrar
    {
        /// <summary>
        /// Serves the attribute routes of <typeparamref name="TController"/>; the host takes the
        /// controller instances from the container.
        /// </summary>
        void RegisterWebApiHost<TController>() where TController : IHttpController;
    }
}
