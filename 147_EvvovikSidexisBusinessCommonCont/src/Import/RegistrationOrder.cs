/*
 * Registration timing with explicit values starting at 1, leaving zero unnamed.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public enum RegistrationOrder
    {
        Immediately = 1,
        Background = 2
    }
}
