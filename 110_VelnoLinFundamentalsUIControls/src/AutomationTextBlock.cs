using System.Windows.Automation.Peers;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls.AutomationPeer;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// Indicates an automation representation of a block of text where exposed pattern is text identifier pattern
    /// </summary>
    public class AutomationTextBlock : TextBlock
    {
        /// <summary>
        /// Creates custom automation peer object for text control
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()

        {
            // Each call returns a new peer bound to this element. WPF asks for the peer when
            // automation first queries the control, so what clients see as this text block's type
            // and patterns comes from CustomTextBlockAutomationPeer.
            return new CustomTextBlockAutomationPeer(this);
        }
    }
}
