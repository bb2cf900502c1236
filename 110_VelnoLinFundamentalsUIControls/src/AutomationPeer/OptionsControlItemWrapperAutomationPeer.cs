/*
 * Automation peer attached directly to an OptionsControlItem element, reporting the same class
 * name and ListItem control type as OptionsControlItemAutomationPeer, so clients see one kind of
 * entry whether they reach it through the element or through the item peer.
 */
#pragma warning disable 1591
using VelnoLin.Fundamentals.UI.Controls.Common;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.AutomationPeer
{
    public class OptionsControlItemWrapperAutomationPeer : FrameworkElementAutomationPeer
    {
        public OptionsControlItemWrapperAutomationPeer(OptionsControlItem owner) : base(owner) { }

        protected override string GetClassNameCore()
        {
            return nameof(OptionsControlItem);
        }

        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
        {
            return System.Windows.Automation.Peers.AutomationControlType.ListItem;
        }
    }
}
