/*
 * Checks a token against one shared, once-built list of rules and returns the first failing rule's
 * result, or a valid result when no applicable rule fails.
 */
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenValidation
{
    public abstract class BinaryTokenValidator
    {
        private readonly static IList<TokenValidationRule> _validationRules = TokenValidationBuilder.BuildValidationRules();

        public static TokenValidationResult IsValid(ISlidaToken slidaToken)
        {
            // Evaluation is lazy, so rules after the first failing one never run.
            return _validationRules
                .Where(r => r.IsApplicable(slidaToken))
                .Select(rule => rule.Validate(slidaToken))
                .FirstOrDefault(x => !x.IsValid) ?? new TokenValidationResult(true);
        }
    }
}
