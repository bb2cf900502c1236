/*
 * Provides stateless field checks that each return a TokenValidationResult, which is invalid with
 * a message for the first failing condition and valid otherwise. The identity checks require at
 * least two of first name, last name and external card id to be non-blank. Card ids are optional,
 * but a card id that is present must be at most 20 trimmed characters of letters or digits. The
 * image-type check uses ClassicTakeTypeHelper to split a 2–4 character code into a type and an
 * optional regio, then bounds the regio by type. CheckIdDataCombinations(ISlidaToken) has the
 * ValidatationRule signature and so can serve as that delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Tokens;
using Evvovik.Sidexis.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.TokenValidation
{
    public static class TokenValidations
    {

        /// <summary>
        /// Whitespace counts as empty, so any two blank fields fail. For example, FirstName "Ann",
        /// LastName "" and card "AB12" passes the pairing, then the card format. LastName "" with
        /// card "" fails the second test.
        /// </summary>
        public static TokenValidationResult CheckIdDataCombinations(ISlidaToken slidaToken)
        {
            if (string.IsNullOrWhiteSpace(slidaToken.IdData.FirstName) && string.IsNullOrWhiteSpace(slidaToken.IdData.ExternalCardId))
                return new TokenValidationResult(false, "IdData.FirstName and IdData.ExternalCardId are empty.");
            if (string.IsNullOrWhiteSpace(slidaToken.IdData.LastName) && string.IsNullOrWhiteSpace(slidaToken.IdData.ExternalCardId))
                return new TokenValidationResult(false, "IdData.LastName and IdData.ExternalCardId are empty.");
            if (string.IsNullOrWhiteSpace(slidaToken.IdData.FirstName) && string.IsNullOrWhiteSpace(slidaToken.IdData.LastName))
                return new TokenValidationResult(false, "IdData.FirstName and IdData.LastName are empty.");
            if (!IsValidCardId(slidaToken.IdData.ExternalCardId))
                return new TokenValidationResult(false, "IdData.ExternalCardId is invalid.");
            return new TokenValidationResult(true);
        }

        /// <summary>
        /// Applies the same pairing rule to the UToken's own fields but does not check the card id
        /// format.
        /// </summary>
        public static TokenValidationResult CheckIdDataCombinations(UToken uToken)
        {
            if (string.IsNullOrWhiteSpace(uToken.FirstName) && string.IsNullOrWhiteSpace(uToken.ExternalCardId))
                return new TokenValidationResult(false, "FirstName and ExternalCardId of UToken are empty.");
            if (string.IsNullOrWhiteSpace(uToken.LastName) && string.IsNullOrWhiteSpace(uToken.ExternalCardId))
                return new TokenValidationResult(false, "LastName and ExternalCardId of UToken are empty.");
            if (string.IsNullOrWhiteSpace(uToken.FirstName) && string.IsNullOrWhiteSpace(uToken.LastName))
                return new TokenValidationResult(false, "FirstName and LastName of UToken are empty.");
            return new TokenValidationResult(true);
        }

        /// <summary>
        /// Blank values pass for any maxLength, and the length counts untrimmed characters. For
        /// example, maxLength 5 and "abcdef" fails, and the message reports the length 6 rather
        /// than the value.
        /// </summary>
        public static TokenValidationResult CheckStringLength(string fieldName, string fieldValue, int maxLength)
        {
            if (!string.IsNullOrWhiteSpace(fieldValue) && fieldValue.Length > maxLength)
            {
                return new TokenValidationResult(false, string.Format("Field '{0}' is too long: '{1}'", fieldName, fieldValue.Length));
            }
            return new TokenValidationResult(true);
        }

        /// <summary>
        /// Accepts any text that long.TryParse reads as a positive 64-bit integer. For example,
        /// "42" passes, "0" fails the range test, and "4x", empty or null fails parsing.
        /// </summary>
        public static TokenValidationResult IsValidOrderNumber(string fieldName, string fieldValue)
        {
            long true64Bit;
            if (!long.TryParse(fieldValue, out true64Bit))
            {
                return new TokenValidationResult(false, "Value of field 'order number' is not of type UInt32. Specified value was: '" + fieldValue + "'");
            }
            if (true64Bit <= 0)
            {
                return new TokenValidationResult(false, "Value of field 'order number' is out of range. Allowed are digits between 1 and 2^32-1. Specified value was: '" + fieldValue + "'");
            }
            return new TokenValidationResult(true);
        }

        public static Boolean IsValidCardId(string cardId)
        {
            return IsValidCardIdInternal(cardId);
        }

        /// <summary>
        /// Only null or empty skips the check; whitespace-only text goes to BirthDateParser.
        /// </summary>
        public static TokenValidationResult CheckDateOfBirthIfProvided(string fieldName, string dateOfBirth)
        {
            if (string.IsNullOrEmpty(dateOfBirth))
                return new TokenValidationResult(true);

            if (BirthDateParser.IsValidBirthDate(dateOfBirth))
                return new TokenValidationResult(true);

            return new TokenValidationResult(false, "Field '" + fieldName + "' is not a valid date");
        }

        public static TokenValidationResult CheckCardId(string cardId)
        {
            if (!IsValidCardIdInternal(cardId))
                return new TokenValidationResult(false, "Value of field 'CardId' is invalid");

            return new TokenValidationResult(true);
        }

        /// <summary>
        /// Blank ids count as valid. Length is measured after trimming, but the character test sees
        /// the untrimmed text. So " AB12" passes the length test and then fails because the space
        /// is not a letter or digit. Likewise "AB-12" fails, and 21 letters fail.
        /// </summary>
        private static Boolean IsValidCardIdInternal(string cardId)
        {
            if (string.IsNullOrWhiteSpace(cardId))
                return true;

            if (cardId.Trim().Length > 20)
                return false;

            return cardId.All(ch => Char.IsLetterOrDigit(ch));
        }

        public static TokenValidationResult IsValidTakeType(string imageType)
        {
            string fieldName = "ImageType";
            if (string.IsNullOrWhiteSpace(imageType)) //mandatory field :(
            {
                return new TokenValidationResult(false, "Field '" + fieldName + "' is empty.");
            }
            // Only codes of 2, 3 or 4 characters go on to the type lookup.
            if (imageType.Length > 4 || imageType.Length < 2)
            {
                return new TokenValidationResult(false, "Field '" + fieldName + "' has wrong size: '" + imageType.Length + "'");
            }

            // The helper's type must equal one of these literal codes exactly.
            List<String> types = new List<string>();
            types.Add("XI");
            types.Add("XP");
            types.Add("XC");
            types.Add("XS");
            types.Add("XV");
            types.Add("X?");

            types.Add("VI");
            types.Add("VF");
            types.Add("VC");
            types.Add("V?");

            types.Add("??");
            // The type is taken from the whole code, so a longer code is checked by its type
            // first.
            string type = ClassicTakeTypeHelper.GetType(imageType);

            if (!types.Contains(type))
            {
                return new TokenValidationResult(false, "Field '" + fieldName + "' has invalid type: '" + type + "'");
            }

            // A two-character code has no regio and passes once its type is listed.
            if (imageType.Length == 2)
            {
                return new TokenValidationResult(true);
            }

            // A code longer than two characters may still have a blank regio, and that passes.
            string regio = ClassicTakeTypeHelper.GetRegio(imageType);
            if (string.IsNullOrWhiteSpace(regio))
            {
                return new TokenValidationResult(true);
            }

            int regioNumber;
            // The whole regio must parse as an Int32; regioNumber is then used for the XP and XC
            // bounds.
            if (!Int32.TryParse(regio, out regioNumber))
            {
                return new TokenValidationResult(false, "Field '" + fieldName + "' has invalid regio: '" + regio + "'");
            }

            // A tooth regio must be two characters: the first is the quadrant and the second is
            // the tooth.
            if (ClassicTakeTypeHelper.IsToothType(type))
            {
                if (regio.Length != 2)
                {
                    return new TokenValidationResult(false, "Field '" + fieldName + "' has invalid regio for tooth type: '" + regio + "'");
                }

                int quadrant;
                // If a digit fails to parse, the value stays 0, which lies outside both accepted
                // ranges and is rejected.
                Int32.TryParse(regio.Substring(0, 1), out quadrant);
                int tooth;
                Int32.TryParse(regio.Substring(1, 1), out tooth);

                // Quadrants 1–4 accept teeth 1–8, and quadrants 5–8 accept teeth 1–5. For example,
                // "26" passes, while "19" and "56" fail.
                if (quadrant >= 1 && quadrant <= 4 && tooth >= 1 && tooth <= 8)
                {
                    return new TokenValidationResult(true);
                }
                if (quadrant >= 5 && quadrant <= 8 && tooth >= 1 && tooth <= 5)
                {
                    return new TokenValidationResult(true);
                }
                return new TokenValidationResult(false, "Field '" + fieldName + "' has invalid regio for tooth type: '" + regio + "'");
            }

            if (type == "XP")
            {
                // The regio must have two characters and a value of at most 16. For example, "16"
                // passes, while "17" and "5" fail.
                if (regio.Length != 2 || regioNumber > 16)
                {
                    return new TokenValidationResult(false, "Field '" + fieldName + "' has invalid XP program number: '" + regio + "'");
                }
                else
                {
                    return new TokenValidationResult(true);
                }
            }
            else if (type == "XC")
            {
                // Same shape as XP but capped at 4, so "04" passes and "05" fails.
                if (regio.Length != 2 || regioNumber > 4)
                {
                    return new TokenValidationResult(false, "Field '" + fieldName + "' has invalid XC program number: '" + regio + "'");
                }
                else
                {
                    return new TokenValidationResult(true);
                }
            }
            else
            {
                // Other listed types accept any regio that parses as a number.
                return new TokenValidationResult(true);
            }
        }
    }
}
