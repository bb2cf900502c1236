/*
 * Empty implementation of the window indicator contract, adding no members.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Business.Common.Traybar
{
    public class EmptyWindowIndicatorModel : IWindowIndicatorModel
    {
    }
}
