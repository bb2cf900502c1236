/*
 * Page orientation values; Landscape is first, so it is the enum's default value.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Printing
{
    public enum SidicomPrinterPageOrientation
    {
        Landscape, 
        Portrait
    }
}
