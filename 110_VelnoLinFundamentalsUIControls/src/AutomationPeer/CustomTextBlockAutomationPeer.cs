/*
 * Automation peer for a TextBlock that always reports itself as a control element, so clients that
 * list only control elements still see it.
 */
#pragma warning disable 1591
using VelnoLin.Fundamentals.UI.Controls.Common;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.AutomationPeer
{
    public class CustomTextBlockAutomationPeer : TextBlockAutomationPeer
    {
        public CustomTextBlockAutomationPeer(TextBlock textBlock) : base(textBlock) { }

        protected override bool IsControlElementCore()
        {
            return true;
        }
    }
}
