/*
 * Holds a confirmation message's title, body text and confirm command as read-only properties;
 * readonly fields mean they can only be assigned during construction.
 */
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources;
using VelnoLin.Tools;

namespace Evvovik.Sidexis.Business.ConfirmMessage
{
    public partial class ConfirmInfoMessageViewModel
    {
        private readonly string _title;
        private readonly string _message;
        private readonly IOwsUICommand _confirmCommand;

        public string Title
        {
            get { return _title; }
        }

        /// <summary>
        /// The view shows text beginning with {\rtf as RTF and anything else as plain text.
        /// </summary>
        public string Message
        {
            get { return _message; }
        }

        public IOwsUICommand ConfirmCommand
        {
            get { return _confirmCommand; }
        }
    }
}
