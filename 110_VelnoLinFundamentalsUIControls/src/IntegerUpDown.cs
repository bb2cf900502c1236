using System.Globalization;
using System.Windows;
using VelnoLin.Fundamentals.UI.Controls.AutomationPeer;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// Up/down spinner for whole numbers. Steps by <see cref="NumericUpDownBase{T}.Change"/> (1 by
    /// default) within Minimum and Maximum (the whole int range by default).
    /// </summary>
    public class IntegerUpDown : NumericUpDownBase<int>
    {
        static IntegerUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerUpDown), new FrameworkPropertyMetadata(typeof(IntegerUpDown)));
            UpdatePropertyMetadata(typeof(IntegerUpDown), 1, int.MinValue, int.MaxValue, string.Empty);
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new IntegerUpDownAutomationPeer(this);
        }

        protected override void IncreaseValue()
        {
            // Summed as long so a step past int.MaxValue stops at Maximum instead of wrapping.
            long next = (long)Value + Change;
            Value = next > Maximum ? Maximum : (int)next;
        }

        protected override void DecreaseValue()
        {
            long next = (long)Value - Change;
            Value = next < Minimum ? Minimum : (int)next;
        }

        protected override bool CanIncreaseValue()
        {
            return Value < Maximum;
        }

        protected override bool CanDecreaseValue()
        {
            return Value > Minimum;
        }

        protected override bool TryParse(string text, out int result)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out result);
        }

        protected override bool IsGreaterThan(int valueOne, int valueTwo)
        {
            return valueOne > valueTwo;
        }

        protected override bool IsSmallerThan(int valueOne, int valueTwo)
        {
            return valueOne < valueTwo;
        }
    }
}
