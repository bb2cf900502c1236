/*
 * Makes a text block count as a control element for UI Automation by returning a peer subclass
 * that overrides only IsControlElementCore.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Evvovik.Presentation.PatientManagement
{
    public class UiAutomationTextBlock : TextBlock
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new AccessibleTextBlockAutomationPeer(this);
        }
    }

    internal class AccessibleTextBlockAutomationPeer : TextBlockAutomationPeer
    {
        public AccessibleTextBlockAutomationPeer(TextBlock textBlock) : base(textBlock)
        {
        }

        /// <summary>
        /// Returning true unconditionally places this text block in the UI Automation control view
        /// wherever it appears.
        /// </summary>
        protected override bool IsControlElementCore()
        {
            return true;
        }
    }
}
