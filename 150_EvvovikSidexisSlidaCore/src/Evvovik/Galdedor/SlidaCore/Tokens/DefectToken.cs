/*
 * Carries a token that could not be handled together with an error message, and renders both as
 * one diagnostic string. Both stay null until this class's own code sets them, because the setters
 * are private.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;


namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    /// <summary>
    /// defect token data object
    /// </summary>
    public partial class DefectToken : SlidaTokenBase, IDefectToken
    {
        private ISlidaToken token = null;
        private string errorMessage = null;
        /// <summary>
        /// original token maybe unparsable
        /// </summary>
        public ISlidaToken Token 
        {
            get => token;
            private set
            {
                token = value;
            }
        }

        public string ErrorMessage 
        { 
            get => errorMessage;
            private set 
            { 
                errorMessage = value;
            } 
        }

        /// <summary>
        /// token type of a DefectToken object
        /// </summary>
        public static TokenType DefectTokenType => new TokenType("Defect");

        public override string ToString()
        {
            // A null ErrorMessage is shown as 'unknown error', and a null Token becomes an empty
            // string between its quotes.
            return $"TokenType='{DefectTokenType}'. ErrorMessage='{ErrorMessage ?? "unknown error"}'. Token='{Token}'";
        }
    }
}
