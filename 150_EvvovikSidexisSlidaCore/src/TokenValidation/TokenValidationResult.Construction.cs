namespace Evvovik.Sidexis.SlidaCore.TokenValidation
{
    public partial class TokenValidationResult
    {
        /// <summary>
        /// The message is optional and stays null when omitted.
        /// </summary>
        public TokenValidationResult(bool isValid, string validationMessage = null)
        {
            IsValid = isValid;
            ValidationMessage = validationMessage;
        }
    }
}
