/*
 * Item-level peer that OptionsControlAutomationPeer creates for each item and each
 * AutomationTextBlock, reporting the ListItem control type and the OptionsControlItem class name.
 */
#pragma warning disable 1591
using VelnoLin.Fundamentals.UI.Controls.Common;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.AutomationPeer
{
    public class OptionsControlItemAutomationPeer : ItemAutomationPeer
    {
        /// <summary>
        /// The owner may be any object, such as an item or a text block; the second argument ties
        /// this peer to its parent items-control peer.
        /// </summary>
        public OptionsControlItemAutomationPeer(object owner, ItemsControlAutomationPeer itemsControlAutoMationPeer) 
            : base(owner, itemsControlAutoMationPeer) { }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ListItem;
        }

        protected override string GetClassNameCore()
        {
            return nameof(OptionsControlItem);
        }
    }
}
