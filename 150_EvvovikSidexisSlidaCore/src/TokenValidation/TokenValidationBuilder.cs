/*
 * Builds the ordered list of token rules, each pairing an applicability test with a check. Rules
 * common to all tokens read IdData, while rules for UToken and XToken cast the token and check
 * that type's own fields. The list order matters because the caller stops at the first failure.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenValidation
{
    public static class TokenValidationBuilder
    {
        /// <summary>
        /// Maximum length handed to CheckStringLength for the IdData and UToken first names; the
        /// last names use the next constant.
        /// </summary>
        private const int MaxPatientNameLength = 32;
        private const int MaxLastPatientNameLength = 32;

        /// <summary>
        /// Returns a new list on each call, which BinaryTokenValidator keeps in a static field. The
        /// null rule must stay first: it fails for a null token, so evaluation stops before any
        /// later rule dereferences token.IdData.
        /// </summary>
        public static IList<TokenValidationRule> BuildValidationRules()
        {
            return
                new List<TokenValidationRule>().FluentlyAddRule(
                    b => b == null,
                    b => new TokenValidationResult(false, "Token is null.")
                )
                .FluentlyAddRule(
                    // overall data part
                    token => true,
                    token => TokenValidations.CheckStringLength("IdData.FirstName", token.IdData.FirstName, MaxPatientNameLength)
                )
                .FluentlyAddRule(
                    // overall data part
                    token => true,
                    token => TokenValidations.CheckStringLength("IdData.LastName", token.IdData.LastName, MaxLastPatientNameLength)
                )
                .FluentlyAddRule(
                    // overall data part
                    token => true,
                    token => TokenValidations.CheckCardId(token.IdData.ExternalCardId)
                )
                .FluentlyAddRule(
                    // U token part
                    token => token is UToken,
                    token => TokenValidations.CheckStringLength(nameof(UToken.FirstName), ((UToken)token).FirstName, MaxPatientNameLength)
                )
                .FluentlyAddRule(
                    // U token part
                    token => token is UToken,
                    token => TokenValidations.CheckStringLength(nameof(UToken.LastName), ((UToken)token).LastName, MaxLastPatientNameLength)
                )
                .FluentlyAddRule(
                    // X token part
                    token => token is XToken,
                    token => TokenValidations.IsValidOrderNumber(nameof(XToken.OrderNumber), ((XToken)token).OrderNumber)
                )
                .FluentlyAddRule(
                    // X Token Part
                    token => token is XToken,
                    token => TokenValidations.IsValidTakeType(((XToken)token).ImageType)
                )
                .FluentlyAddRule(
                    // Overall Data Part
                    token => true,
                    token => TokenValidations.CheckDateOfBirthIfProvided(nameof(IPatientIdentification.DateOfBirth), token.IdData.DateOfBirth)
                )
                .FluentlyAddRule(
                    // U Token Part
                    token => token is UToken,
                    token =>
                    {
                        // The predicate lets only UToken values reach here, so this cast cannot
                        // fail; the UToken's own birth date is checked in addition to the IdData
                        // one.
                        var utoken = (UToken)token;
                        // nameof yields "DateOfBirth", the same label used for the IdData birth
                        // date check.
                        return TokenValidations.CheckDateOfBirthIfProvided(nameof(utoken.DateOfBirth), utoken.DateOfBirth);
                    })
                .FluentlyAddRule(
                    // overall data part
                    token => true,
                    new TokenValidationRule.ValidatationRule(TokenValidations.CheckIdDataCombinations)
                )
                .FluentlyAddRule(
                    token => token is UToken,
                    token => TokenValidations.CheckIdDataCombinations((UToken)token)
                );

        }

        /// <summary>
        /// Adds the rule in place and returns the same list so calls can chain; being private, it
        /// is usable only inside this class.
        /// </summary>
        private static IList<TokenValidationRule> FluentlyAddRule(
            this IList<TokenValidationRule> validationRules,
            TokenValidationRule.IsApplicablePredicate isApplicablePredicate, 
            TokenValidationRule.ValidatationRule validatationRule
        )
        {
            // Rules are appended, so the chain order above is the evaluation order.
            validationRules.Add(new TokenValidationRule(isApplicablePredicate, validatationRule));
            return validationRules;
        }
    }
}
