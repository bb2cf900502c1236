using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Provides functionality to create UIElements that have the look-and-feel of sidexis.
    /// </summary>
    public interface IControlFactory
    {
        /// <summary>
        /// Creates a new poti control.
        /// </summary>
        /// <param name="text">The text to display above the poti.</param>
        /// <param name="onValueChanged">An action to execute when the value changes.</param>
        /// <param name="iconUri">The <see cref="Uri"/> to an icon to display above the poti.</param>
        /// <param name="showPercentage">If set to true, a percentage sign is appended to the value.</param>
        /// <param name="defaultValue">A default value</param>
        /// <param name="minimum">A minimum value</param>
        /// <param name="maximum">A maximum value</param>
        /// <param name="smallChange">The step size for one step</param>
        /// <param name="largeChange">The large step size for one wheel gesture</param>
        /// <returns>A new control.</returns>
        UIElement CreatePoti(string text, Uri iconUri, Action<double> onValueChanged, bool? showPercentage, double? defaultValue, double? minimum, double? maximum, double? smallChange, double? largeChange, string tooltip = null);

        /// <summary>
        /// Creates a sidexis styled icon based button.
        /// </summary>
        /// <param name="iconUri">The icon</param>
        /// <param name="onClick">The clik action</param>
        /// <returns>A new control</returns>
        UIElement CreateIconButton(Uri iconUri, Action onClick);
    }
}
