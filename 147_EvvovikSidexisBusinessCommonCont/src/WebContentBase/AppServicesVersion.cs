namespace Evvovik.Sidexis.Business.Common.Contracts.WebContentBase
{
    /// <summary>
    /// Values are explicit (4, 5, 6). An unset field holds 0, which names no member.
    /// </summary>
    public enum AppServicesVersion
    {
        /// <summary>
        /// Default. Uses WebView1
        /// </summary>
        V4 = 4,

        /// <summary>
        /// Feature-flagged, uses Microsoft WebBrowserControl
        /// </summary>
        V5 = 5,

        /// <summary>
        /// WinUI app in companion process using CefSharp
        /// </summary>
        V6 = 6,
    }
}
