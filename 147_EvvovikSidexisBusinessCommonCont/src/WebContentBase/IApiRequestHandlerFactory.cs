/*
 * Contract that returns the list of controller actions used to handle browser API requests.
 */
using System.Collections.Generic;


namespace Evvovik.Sidexis.Business.Common.Contracts.WebContentBase
{
    public interface IApiRequestHandlerFactory
    {
        List<IControllerAction> GetActions();
    }
}
