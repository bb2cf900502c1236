/*
 * Exposes an IntegerUpDown to UI automation as a Custom control with the class name IntegerUpDown,
 * and passes the owner's current Value through to automation clients.
 */
#pragma warning disable 1591
using VelnoLin.Fundamentals.UI.Controls.Common;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.AutomationPeer
{
    public class IntegerUpDownAutomationPeer : FrameworkElementAutomationPeer
    {
        public IntegerUpDownAutomationPeer(IntegerUpDown owner) : base(owner) { }

        /// <summary>
        /// The cast holds because the constructor only accepts an IntegerUpDown owner.
        /// </summary>
        public int Value => ((IntegerUpDown)Owner).Value;

        protected override string GetClassNameCore()
        {
            return "IntegerUpDown";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
