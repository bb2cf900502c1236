/*
 * Empty implementation of the balloon indicator contract, adding no members.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Business.Common.Traybar
{
    public class EmptyBaloonIndicatorModel : IBalloonIndicatorModel
    {
    }
}
