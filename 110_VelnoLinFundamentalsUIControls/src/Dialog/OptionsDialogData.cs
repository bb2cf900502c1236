/*
 * Holds what an options dialog shows: a caption, the question text, the choices and an icon, all
 * fixed at construction and exposed read-only. The options collection is stored by reference, so
 * later changes to the collection behind it stay visible.
 */
using System.Collections.Generic;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;

namespace VelnoLin.Fundamentals.UI.Controls.Dialog
{
    public class OptionsDialogData
    {
        private readonly OptionsIcon icon;
        private readonly string question;
        private readonly string caption;
        private readonly IReadOnlyCollection<Option> options;

        public OptionsDialogData(string caption, string question, IReadOnlyCollection<Option> options, OptionsIcon icon = OptionsIcon.None)
        {
            this.icon = icon;
            this.question = question;
            this.caption = caption;
            this.options = options;
        }


        public VelnoLin.Fundamentals.UI.Controls.OptionsControl.OptionsIcon Icon => icon;

        public string Question => question;

        public string Caption => caption;

        public IReadOnlyCollection<Option> Options => options;
    }
}
