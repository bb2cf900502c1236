/*
 * Holds a shared relative folder path that ends with a forward slash.
 */
namespace Evvovik.SystemHealth.Common
{
    public static class Constants
    {
        public const string Testfolder = "PerformanceTest/";
    }
}
