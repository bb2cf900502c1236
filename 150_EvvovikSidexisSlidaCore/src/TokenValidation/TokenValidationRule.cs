/*
 * Pairs an applicability predicate with a validation delegate over a Slida token, both fixed at
 * construction. Validate runs the rule without consulting the predicate, so a caller that wants
 * only applicable rules must call IsApplicable first.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenValidation
{
    public class TokenValidationRule
    {        
        public delegate bool IsApplicablePredicate(ISlidaToken slidaToken);
        public delegate TokenValidationResult ValidatationRule(ISlidaToken slidaToken);

        private readonly IsApplicablePredicate _isApplicablePredicate; 
        private readonly ValidatationRule _validatationRule; 

        public TokenValidationRule(IsApplicablePredicate isApplicablePredicate, ValidatationRule validatationRule)
        {
            // Neither delegate is null-checked here; a null one fails only when IsApplicable or
            // Validate invokes it.
            _isApplicablePredicate = isApplicablePredicate;
            _validatationRule = validatationRule;
        }

        public bool IsApplicable(ISlidaToken slidaToken)
        {
            return _isApplicablePredicate(slidaToken);
        }

        public TokenValidationResult Validate(ISlidaToken slidaToken)
        {
            return (_validatationRule(slidaToken));
        }
    }
}
