using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// This interface allows the caller to control an open and active
    /// floating window.
    /// </summary>
    public interface IFloatingWindowController : IDisposable
    {
        /// <summary>
        /// Open or close the floating window.
        /// </summary>
        bool IsOpen { get; set; }
    }
}
