/*
 * Builds the automation children of an OptionsControl: the base ItemsControl peer's item peers,
 * preceded by peers for each AutomationTextBlock that VisualTreeTools finds under the owner, both
 * wrapped by CreateItemAutomationPeer as list items.
 */
#pragma warning disable 1591
using VelnoLin.Fundamentals.UI.Controls.Common;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.AutomationPeer
{
    public class OptionsControlAutomationPeer : ItemsControlAutomationPeer
    {
        public OptionsControlAutomationPeer(OptionsControl.OptionsControl owner) : base(owner) { }

        /// <summary>
        /// Inserting each at index 0 reverses the found order, so text blocks A then B give [B, A,
        /// items...]. A null base list is returned as is, and the text blocks are then not added.
        /// </summary>
        protected override List<System.Windows.Automation.Peers.AutomationPeer> GetChildrenCore()
        {
            var childrenAutomationPeers = base.GetChildrenCore();

            if (childrenAutomationPeers == null || Owner == null)
            {
                return childrenAutomationPeers;
            }

            var tbAps = VisualTreeTools.FindChildren<AutomationTextBlock>(Owner);

            foreach (var automationTextBlock in tbAps)
            {
                var aTbAp = CreateItemAutomationPeer(automationTextBlock);

                childrenAutomationPeers.Insert(0, aTbAp);
            }

            return childrenAutomationPeers;
        }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            return new OptionsControlItemAutomationPeer(item, this);
        }
    }
}
