/*
 * Exposes a TimePicker to UI automation as a Custom control with the class name TimePicker, and
 * passes its Hour and Minute through to automation clients.
 */
#pragma warning disable 1591
using VelnoLin.Fundamentals.UI.Controls.Common;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.AutomationPeer
{
    public class TimePickerAutomationPeer : FrameworkElementAutomationPeer
    {
        public TimePickerAutomationPeer(TimePicker owner) : base(owner) { }

        /// <summary>
        /// Both are nullable and read straight from the owner, so a null on the picker is reported
        /// as null rather than as a default number.
        /// </summary>
        public int? Hour => ((TimePicker)Owner).Hour;

        public int? Minute => ((TimePicker)Owner).Minute;

        protected override string GetClassNameCore()
        {
            return "TimePicker";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
