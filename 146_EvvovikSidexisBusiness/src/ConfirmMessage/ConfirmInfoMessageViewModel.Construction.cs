using System;
using VelnoLin.Presentation.Common.Commands;

namespace Evvovik.Sidexis.Business.ConfirmMessage
{
    public partial class ConfirmInfoMessageViewModel
    {
        /// <summary>
        /// Shows <paramref name="message"/> under <paramref name="title"/>; confirming runs
        /// <paramref name="onConfirm"/>.
        /// </summary>
        public ConfirmInfoMessageViewModel(string message, Action onConfirm, string title)
        {
            // Refused here so that a missing action fails at construction rather than on confirm;
            // message and title may be null.
            if (onConfirm == null)
            {
                throw new ArgumentNullException(nameof(onConfirm));
            }

            _message = message;
            _title = title;
            _confirmCommand = new OwsUICommand(onConfirm);
        }
    }
}
