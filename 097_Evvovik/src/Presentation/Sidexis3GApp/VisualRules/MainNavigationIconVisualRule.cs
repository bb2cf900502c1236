/*
 * Sets icon content controls to 32×32 icons when the new width exceeds 1382, and to 24×24
 * otherwise. Elements that are not icon content controls are left untouched.
 */
using System.Windows;

using VelnoLin.Fundamentals.UI.Controls;

using VelnoLin.Presentation.Common.Contracts.Behaviours;

namespace Evvovik.Presentation.Sidexis3GApp.VisualRules
{
    /// <summary>
    /// Switches icon content controls between large and small icons depending on the available width.
    /// </summary>
    public class MainNavigationIconVisualRule : IVisualRule
    {
        /// <inheritdoc />
        public void ApplyRule(Size newSize, object element)
        {
            if (!(element is IIconContentControl contentElement))
            {
                return;
            }

            // The check is strict, so a width of exactly 1382 still gets the 24×24 icons.
            if (newSize.Width > 1382)
            {
                // Returns early when the size already matches, so resizing within one band sets
                // nothing again.
                if (contentElement.IconWidth == 32 && contentElement.IconHeight == 32)
                {
                    return;
                }

                contentElement.IconWidth = 32;

                contentElement.IconHeight = 32;

                return;
            }

            if (contentElement.IconWidth == 24 && contentElement.IconHeight == 24)
            {
                return;
            }

            contentElement.IconWidth = 24;

            contentElement.IconHeight = 24;
        }
    }
}
