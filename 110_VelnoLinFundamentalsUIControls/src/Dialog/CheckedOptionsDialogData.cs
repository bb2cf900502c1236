/*
 * Extends the options dialog data with a collection of checked option items, kept as the reference
 * passed in and exposed read-only; unlike the base constructor, the icon argument here has no
 * default.
 */
using System.Collections.Generic;

namespace VelnoLin.Fundamentals.UI.Controls.Dialog
{
    public class CheckedOptionsDialogData : OptionsDialogData
    {
        private readonly IReadOnlyCollection<CheckedOptionItem> checkedOptionItems;
        public CheckedOptionsDialogData(string caption, string question, IReadOnlyCollection<Option> options,
            IReadOnlyCollection<CheckedOptionItem> checkedOptions, Controls.OptionsControl.OptionsIcon icon)
            : base(caption, question, options, icon) =>
            this.checkedOptionItems = checkedOptions;

        public IReadOnlyCollection<CheckedOptionItem> CheckedOptionItems => checkedOptionItems;
    }
}
