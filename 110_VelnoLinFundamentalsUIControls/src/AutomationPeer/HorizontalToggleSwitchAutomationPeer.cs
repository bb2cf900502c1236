/*
 * Exposes a HorizontalToggleSwitch to UI automation as a Custom control under its own class name,
 * letting clients read IsChecked through ToggleState and flip it through Toggle.
 */
#pragma warning disable 1591
using VelnoLin.Fundamentals.UI.Controls.Common;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.AutomationPeer
{
    public class HorizontalToggleSwitchAutomationPeer : FrameworkElementAutomationPeer
    {
        public HorizontalToggleSwitchAutomationPeer(HorizontalToggleSwitch owner) : base(owner) { }

        public bool ToggleState => ((HorizontalToggleSwitch)Owner).IsChecked;

        /// <summary>
        /// Inverts IsChecked on the owning switch; when the peer reports the element disabled it
        /// throws ElementNotEnabledException instead and leaves the state unchanged.
        /// </summary>
        public void Toggle()
        {
            if (IsEnabled())
            {
                var owner = (HorizontalToggleSwitch)Owner;

                owner.IsChecked = !owner.IsChecked;
            }
            else
            {
                throw new ElementNotEnabledException();
            }
        }

        protected override string GetClassNameCore()
        {
            return "HorizontalToggleSwitch";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
