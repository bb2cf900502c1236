/*
 * Tooth numbering scheme, either Fdi (value 0, the default) or Uns.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public enum ToothScheme
    {
        Fdi,
        Uns
    }
}
