namespace Evvovik.Diagnosis.Resources
{
    /// <summary>
    /// Texts of the diagnosis screen's messages.
    /// </summary>
    public static class UI
    {
        /// <summary>Caption of the message shown when a finding could not be locked.</summary>
        public static string Exception_CreatingLockFailed => "Creating the lock failed";
    }
}
