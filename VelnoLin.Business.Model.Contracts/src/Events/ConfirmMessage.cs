using System.Collections.Generic;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// A message the user has to confirm; the lines of <see cref="Messages"/> are shown together
    /// under the caption.
    /// </summary>
    public class ConfirmMessage
    {
        /// <param name="message">The text to show.</param>
        /// <param name="caption">The caption; null for the default one.</param>
        /// <param name="needsUnlockedUi">True if the message must be dropped while the user interface is locked.</param>
        public ConfirmMessage(string message, string caption = null, bool needsUnlockedUi = true)
            : this(new[] { message }, caption, needsUnlockedUi)
        {
        }

        public ConfirmMessage(IEnumerable<string> messages, string caption = null, bool needsUnlockedUi = true)
        {
            Messages = new List<string>(messages ?? new string[0]);
            Caption = caption;
            NeedsUnlockedUi = needsUnlockedUi;
        }

        /// <param name="message">The text to show.</param>
        /// <param name="errorIfMissing">True if an empty text is an error (the message would show nothing).</param>
        /// <param name="caption">The caption; null for the default one.</param>
        /// <param name="needsUnlockedUi">True if the message must be dropped while the user interface is locked.</param>
        public ConfirmMessage(string message, bool errorIfMissing, string caption = null, bool needsUnlockedUi = true)
            : this(string.IsNullOrEmpty(message) ? new string[0] : new[] { message }, errorIfMissing, caption, needsUnlockedUi)
        {
        }

        /// <param name="messages">The lines to show.</param>
        /// <param name="errorIfMissing">True if an empty list of lines is an error (the message would show nothing).</param>
        /// <param name="caption">The caption; null for the default one.</param>
        /// <param name="needsUnlockedUi">True if the message must be dropped while the user interface is locked.</param>
        public ConfirmMessage(IEnumerable<string> messages, bool errorIfMissing, string caption = null, bool needsUnlockedUi = true)
            : this(messages, caption, needsUnlockedUi)
        {
            if (errorIfMissing && Messages.Count == 0)
            {
                throw new System.ArgumentException("A confirm message needs at least one line.", nameof(messages));
            }
        }

        public List<string> Messages { get; }

        public string Caption { get; }

        public bool NeedsUnlockedUi { get; }
    }
}
