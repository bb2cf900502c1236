namespace VelnoLin.Shell.Contracts.Dialog
{
    /// <summary>
    /// What a password dialog shows: the message, the question, the password prompt and the two
    /// choices, and the password the entry is checked against.
    /// </summary>
    public class PasswordDialogData
    {
        public PasswordDialogData(string caption, string message, string question, string passwordDescription, Option confirmOption,
            Option cancelOption, string password, string passwordHint, string additionalInformation = null)
        {
            Caption = caption;
            Message = message;
            Question = question;
            PasswordDescription = passwordDescription;
            ConfirmOption = confirmOption;
            CancelOption = cancelOption;
            Password = password;
            PasswordHint = passwordHint;
            AdditionalInformation = additionalInformation;
        }

        public string Caption { get; }

        public string Message { get; }

        public string Question { get; }

        public string PasswordDescription { get; }

        public Option ConfirmOption { get; }

        public Option CancelOption { get; }

        public string Password { get; }

        public string PasswordHint { get; }

        /// <summary>
        /// Text shown below the question; may be null.
        /// </summary>
        public string AdditionalInformation { get; }

        /// <summary>
        /// Whether the entered text is the expected password. An empty expected password accepts
        /// only an empty entry.
        /// </summary>
        public bool IsPasswordCorrect(string enteredPassword)
        {
            return string.Equals(Password ?? string.Empty, enteredPassword ?? string.Empty, System.StringComparison.Ordinal);
        }
    }
}
