/*
 * Carries a validity flag and message, settable only inside this class.
 */
namespace Evvovik.Sidexis.SlidaCore.TokenValidation
{
    public partial class TokenValidationResult
    {
        public bool IsValid { get; private set; }
        public string ValidationMessage { get; private set; }
    }
}
