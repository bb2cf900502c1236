/*
 * Options dialog data for yes/no questions. One constructor passes any option collection through
 * unchanged, and the other wraps a separate yes option and no option in a new two-element array;
 * the icon defaults to none.
 */
using System.Collections.Generic;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;

namespace VelnoLin.Fundamentals.UI.Controls.Dialog
{
    public class YesNoOptionsDialogData : OptionsDialogData
    {
        public YesNoOptionsDialogData(string caption, string question, IReadOnlyCollection<Option> options, OptionsIcon icon = OptionsIcon.None)
            : base(caption, question, options, icon)
        {
        }

        /// <summary>
        /// The yes option comes first, the no option second.
        /// </summary>
        public YesNoOptionsDialogData(string caption, string question, Option yesOption, Option noOption, OptionsIcon icon = OptionsIcon.None)
            : base(caption, question, new[] { yesOption, noOption }, icon)
        {
        }
    }
}
