using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls.AutomationPeer;

namespace VelnoLin.Fundamentals.UI.Controls.OptionsControl
{
    /// <summary>
    /// Part of the OptionsControl. Do not use it alone, use <seealso cref="OptionsControl"/>.
    /// </summary>
    public class OptionsControlItem : Button
    {
        static OptionsControlItem()
        {
            // The control's default style is looked up by this type and not by Button, so it has
            // to be supplied in the theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OptionsControlItem), new FrameworkPropertyMetadata(typeof(OptionsControlItem)));
        }

        /// <summary>
        ///     Called when <see cref="M:System.Windows.Controls.Button.OnClick" />
        ///     is called.
        /// </summary>
        protected override void OnClick()
        {
            // When the button sits inside an OptionsControl, the owning control handles the click,
            // and base.OnClick is not called. In that case Click handlers and Command on this
            // button never run.
            var optionsControl = ItemsControl.ItemsControlFromItemContainer(this) as OptionsControl;
            if (optionsControl != null)
            {
                optionsControl.OnItemClicked(this);
            }
            else
            {
                // Used on its own, outside an OptionsControl, the item behaves as an ordinary
                // Button.
                base.OnClick();
            }
        }

        /// <summary>Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> implementations for the automation infrastructure.</summary>
        /// <returns>The new <see cref="T:System.Windows.Automation.Peers.AutomationPeer" />.</returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new OptionsControlItemWrapperAutomationPeer(this);
        }
    }
}
